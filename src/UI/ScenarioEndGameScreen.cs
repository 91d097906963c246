/*
 * Shows the end-of-scenario screen with the scenario artwork and the local empire's statistics,
 * and offers feedback, main-menu and quit actions. Before showing, it turns on the rank-info flag
 * of the statistics snapshot and waits until that snapshot has been refreshed, so RefreshStats
 * reads current data. The flag is turned off when hiding begins. The scenario definition is held
 * only from the start of showing to the start of hiding, because the turn count depends on its
 * starting turn.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Interop;
using static Cyrotor.Mercury.Presentation.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Application = Cyrotor.Framework.Application;

namespace Cyrotor.Mercury.UI
{
    public class ScenarioEndGameScreen : GameWindow
    {
        [SerializeField]
        private UIImage artwork;
        [Header("Stats")]
        [SerializeField]
        private UITransform battleVictoryMessage;
        [SerializeField]
        private UITransform siegeVictoryMessage;
        [SerializeField]
        private UILabel fame;
        [SerializeField]
        private UILabel outposts;
        [SerializeField]
        private UILabel attachedTerritories;
        [SerializeField]
        private UILabel population;
        [SerializeField]
        private UILabel units;
        [SerializeField]
        private UILabel technologies;
        [SerializeField]
        private UILabel extensions;
        [SerializeField]
        private UILabel turns;
        [SerializeField]
        private UILabel enemyUnitsKilled;
        [SerializeField]
        private UILabel damageDealt;
        [SerializeField]
        private UILabel unitsLost;
        [SerializeField]
        private UILabel damageReceived;
        [Header("Buttons")]
        [SerializeField]
        private UIButton feedbackButton;
        [SerializeField]
        private SquircleButton quitToMainMenuButton;
        [SerializeField]
        private SquircleButton exitToDesktopButton;
        /// <summary>
        /// Set in OnBeginShow and cleared in OnBeginHide; RefreshStats needs it for the starting
        /// turn.
        /// </summary>
        private GameScenarioDefinition scenarioDefinition;

        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            // Exit events are swallowed, so leaving this screen goes through its buttons.
            if (inputEvent.IsExitEvent())
                return true;
            return base.CatchInputEvent(ref inputEvent);
        }

        protected override void Load()
        {
            this.feedbackButton.LoadIfNecessary();
            this.quitToMainMenuButton.LoadIfNecessary();
            this.exitToDesktopButton.LoadIfNecessary();
            base.Load();
            this.feedbackButton.LeftClick += new System.Action<IUIButton>(this.FeedbackButton_LeftClick);
            this.quitToMainMenuButton.LeftClick += new System.Action<IUIButton>(this.QuitToMainMenuButton_LeftClick);
            this.exitToDesktopButton.LeftClick += new System.Action<IUIButton>(this.ExitToDesktopButton_LeftClick);
        }

        protected override void Unload()
        {
            this.feedbackButton.LeftClick -= new System.Action<IUIButton>(this.FeedbackButton_LeftClick);
            this.quitToMainMenuButton.LeftClick -= new System.Action<IUIButton>(this.QuitToMainMenuButton_LeftClick);
            this.exitToDesktopButton.LeftClick -= new System.Action<IUIButton>(this.ExitToDesktopButton_LeftClick);
            base.Unload();
        }

        protected override void OnPreShow()
        {
            base.OnPreShow();
            // Requests rank information from the statistics snapshot; showing waits on
            // IsReadyForShowing until the snapshot has refreshed.
            Snapshots.GameStatisticsSnapshot.SetActivationFlags(GameStatisticsSnapshot.ActivationFlags.ScenarioRankInfos);
        }

        protected override bool IsReadyForShowing()
        {
            // Returning false holds the show back until the first refresh after the flag was set.
            return Snapshots.GameStatisticsSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            // Restores the default cursor and starts the presentation's end-screen sequence before
            // filling in the content.
            PresentationCursorController.ChangeToDefaultCursor(true);
            PresentationFimsController.StartEndScreen();
            this.scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
            // Artwork is fetched by scenario name at the fullscreen scenario image size.
            this.artwork.Texture = Utils.DataUtils.GetImage(this.scenarioDefinition.Name, UI.Helpers.DataUtils.ImageSize.ScenarioFullscreen);
            this.RefreshStats();
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);
            this.scenarioDefinition = null;
            Snapshots.GameStatisticsSnapshot.UnsetActivationFlags(GameStatisticsSnapshot.ActivationFlags.ScenarioRankInfos);
        }

        private void RefreshStats()
        {
            GameStatisticsSnapshot.Data presentationData = Snapshots.GameStatisticsSnapshot.PresentationData;
            // Per-empire stats are read by reference at the local empire's index, so the struct is
            // not copied.
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            ref GameStatisticsSnapshot.MiscStats miscStats = ref Snapshots.GameStatisticsSnapshot.PresentationData.MiscStatsPerEmpireIndex[empireIndex];
            this.fame.UITransform.VisibleSelf = true;
            // Fame comes from the current empire info with no rounding; the counts below are
            // rounded down.
            this.fame.Text = Utils.FormatUtils.FormatAmount(Utils.GameUtils.GetCurrentEmpireInfo().FameStock, false, Rounding.None, false, 0, false);
            // Each stat is shown by making its label's parent row visible before its text is set.
            this.outposts.UITransform.Parent.VisibleSelf = true;
            this.outposts.Text = Utils.FormatUtils.FormatAmount(miscStats.OutpostNumber, false, Rounding.Floor, false, 0, false);
            this.attachedTerritories.UITransform.Parent.VisibleSelf = true;
            this.attachedTerritories.Text = Utils.FormatUtils.FormatAmount(miscStats.TerritoryAttachedToCity, false, Rounding.Floor, false, 0, false);
            this.population.UITransform.Parent.VisibleSelf = true;
            this.population.Text = Utils.FormatUtils.FormatAmount(miscStats.PopulationNumber, false, Rounding.Floor, false, 0, false);
            this.units.UITransform.Parent.VisibleSelf = true;
            this.units.Text = Utils.FormatUtils.FormatAmount(miscStats.UnitsNumber, false, Rounding.Floor, false, 0, false);
            this.technologies.UITransform.Parent.VisibleSelf = true;
            this.technologies.Text = Utils.FormatUtils.FormatAmount(miscStats.TechnologyNumber, false, Rounding.Floor, false, 0, false);
            this.extensions.UITransform.Parent.VisibleSelf = true;
            this.extensions.Text = Utils.FormatUtils.FormatAmount(miscStats.ExtensionNumber, false, Rounding.Floor, false, 0, false);
            this.turns.UITransform.Parent.VisibleSelf = true;
            // The turn count includes both the starting and the final turn: ending on turn 40 of a
            // scenario starting at turn 1 shows 40, and ending on the starting turn shows 1.
            this.turns.Text = Utils.FormatUtils.FormatAmount(presentationData.TurnNumber - this.scenarioDefinition.StartingTurn + 1, false, Rounding.Floor, false, 0, false);
            // Kills and losses come from the aggregation data of the first entry in the empire
            // statistics.
            ref readonly EmpireAggregationStatistics aggregationStatistics = ref presentationData.EmpireStatistics[0].AggregationData;
            EmpireStatistics empireStatistic = presentationData.EmpireStatistics[1];
            this.enemyUnitsKilled.UITransform.Parent.VisibleSelf = true;
            this.enemyUnitsKilled.Text = Utils.FormatUtils.FormatAmount(aggregationStatistics.NumberOfOtherUnitsKilledByMe, false, Rounding.Floor, false, 0, false);
            // The damage dealt and damage received rows and both victory messages are hidden on
            // every refresh.
            this.damageDealt.UITransform.Parent.VisibleSelf = false;
            this.unitsLost.UITransform.Parent.VisibleSelf = true;
            this.unitsLost.Text = Utils.FormatUtils.FormatAmount(aggregationStatistics.NumberOfMyUnitsKilledByOther, false, Rounding.Floor, false, 0, false);
            this.damageReceived.UITransform.Parent.VisibleSelf = false;
            this.battleVictoryMessage.VisibleSelf = false;
            this.siegeVictoryMessage.VisibleSelf = false;
        }

        private void FeedbackButton_LeftClick(IUIButton button)
        {
            IDigitalDistributionService service = Services.GetService<IDigitalDistributionService>();
            // The user identifier is printed as an unsigned number; platformId keeps its default
            // unless the distribution platform is Epic Games or GOG.
            string playerId = ((ulong)service.GetUserIdentifier()).ToString();
            string platformId = "0";
            if (service.GetDigitalPlatform() == DigitalPlatform.EpicGames)
                platformId = "1";
            else if (service.GetDigitalPlatform() == DigitalPlatform.GOG)
                platformId = "8";
            // Opens the feedback page in the browser window with a closing address, so reaching
            // that address hides the browser; then the runtime is asked to move to the out-game
            // state.
            BrowserModalWindow.OpenAddress($"https://feedback.example/?userId={playerId}&platformId={platformId}", "https://feedback.example/close");
            Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof (RuntimeState_OutGame), null);
        }

        private void QuitToMainMenuButton_LeftClick(IUIButton button)
        {
            // The state change is posted before this screen hides instantly.
            Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), null);
            WindowsUtils.HideWindow(this, true);
        }

        private void ExitToDesktopButton_LeftClick(IUIButton button)
        {
            // Quits through the framework's Application, which the usings alias in place of
            // Unity's.
            Application.Quit();
        }
    }
}
