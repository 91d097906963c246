/*
 * Shows one era's star goal in the empire screen's culture panel, or a countdown to the scenario's
 * turn limit when that era is the last one or era transitions are off. DoPostLoad builds a fixed
 * pool of star images once. Bind and Refresh then fill either the star table with its fallback
 * count or the turn countdown, and set the instruction text. Stars come from live empire info for
 * the present era and from the era's summary for past eras.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Mercury;

using Cyrotor.UI;
using Cyrotor.UI.Renderers;

using Cyrotor.Framework.Localization;

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;

using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	public class EmpireScreen_EraGoals : EmpireScreen_CulturePanelSection
	{
        #region Fields

        /// <summary>
        /// Holds the star table and goal text, shown only when fame is enabled; messageIfDisabled
        /// is shown in its place otherwise.
        /// </summary>
        [SerializeField]
        private UITransform content = null;

        [SerializeField]
        private Cyrotor.UI.Layouts.UITable2D eraGoalStarsTable = null;

        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage eraGoalStarSample = null;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel eraGoalFallbackCount = null;

        [SerializeField]
        private UILabel eraGoalTurnCountdown = null;

        [SerializeField]
        private UILabel instructionLabel = null;

        [SerializeField]
        private UITransform messageIfDisabled = null;

        [SerializeField]
        private UIButton eraGoalDebugButton = null;

        /// <summary>
        /// Pool of star images, one per child the table reserves in DoPostLoad, handed to
        /// RefreshEraGoals on each refresh.
        /// </summary>
        private List<UIImage> allEraGoalStars = new List<UIImage>();

        #endregion Fields

        #region Event Handlers

        private void EraGoalDebugButton_LeftClick(IUIButton source)
        {
            // The click does nothing unless god mode is on.
            if (GodMode.Enabled)
            {
                Utils.GameUtils.EraStars.SendForceGainEraStarScoreOrder();
            }
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Refreshes the stamp's tags through EraGoals_Tagger, passing Stamp by reference.
        /// </summary>
        private void RefreshStampTags()
        {
            StampUtils.RefreshTagsIfLoaded(ref Stamp, EraGoals_Tagger);
        }

        /// <summary>
        /// Returns true with the sixth-era help tag only when EraIndex is 6; otherwise returns
        /// false with an empty tag.
        /// </summary>
        private bool EraGoals_Tagger(out StaticString tag)
        {
            tag = StaticString.Empty;
            if (EraIndex == 6)
            {
                tag = Cyrotor.Mercury.Data.HelpLayer.HelpLayerTags.EraSixTag;
                return true;
            }
            return false;
        }

        #endregion Methods

        #region EmpireScreen_CulturePanelSection Overrides

        public override IEnumerator DoPostLoad()
        {
            yield return base.DoPostLoad();

            // Creates seven children cloned from the star sample, then caches each child's UIImage
            // so refreshes reuse them instead of creating images.
            eraGoalStarsTable.UITransform.ReserveChildren(7, eraGoalStarSample.transform, "Item");
            var children = eraGoalStarsTable.UITransform.Children;
            for (int i = 0; i < children.Count; i++)
            {
                var item = children.Data[i];
                allEraGoalStars.Add(item.GetComponent<UIImage>());
            }
        }

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Show or hide the content vs the message depending on whether the fame/ ages are feature locked.
            content.VisibleSelf = ScenarioUtils.IsFameEnabled;
            messageIfDisabled.VisibleSelf = !ScenarioUtils.IsFameEnabled;
        }

        public override void Bind(int eraIndex)
        {
            base.Bind(eraIndex);

            Refresh();

            // Marks the section active only for the era the civilization is in now.
            SetAsActive(IsPresentEra);
        }

        public override void Refresh()
        {
            base.Refresh();

            // The era at the timeline's ending index, or any era when transitions are disabled,
            // has no next era to reach, so it gets the countdown view.
            bool shouldDisplayEndOfGameMessage = EraIndex == Snapshots.CivilizationSnapshot.PresentationData.EndingEraIndex || !ScenarioUtils.IsEraTransitionEnabled;

            RefreshStampTags();

            if (shouldDisplayEndOfGameMessage)
            {
                eraGoalStarsTable.UITransform.VisibleSelf = false;
                eraGoalFallbackCount.UITransform.VisibleSelf = false;

                // Last era, the player will never unlock a new era just survive until the end of the game
                int scenarioLoseTurn = -1;
                // With a turn limit of 300 at turn 250, the countdown is 50. Without a limit the
                // countdown is -1.
                int currentScenarioTurnCount = ScenarioUtils.TryGetScenarioTurnLimit(out scenarioLoseTurn) ? scenarioLoseTurn - Snapshots.GameSnapshot.PresentationData.CurrentTurn : -1;

                //Refresh progressIndicator
                eraGoalTurnCountdown.Text = Utils.FormatUtils.FormatDuration(currentScenarioTurnCount, true);
                eraGoalTurnCountdown.UITransform.VisibleSelf = true;

                //Refresh instruction label text
                instructionLabel.Text = Utils.TextUtils.Localize("%EmpireScreenEraGoalInstructionLastEraTitle", Utils.FormatUtils.FormatDuration(scenarioLoseTurn, true), true);
            }
            else
            {
                // Taken by reference, so the empire info is read in place.
                ref var empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

                int currentEraStars = IsPresentEra ? (int)empireInfo.EraStarsCount : this.FindEraSummary().CountEraStars();
                int eraStarRequirement = IsPresentEra ? (int)empireInfo.EraStarsRequirement : this.FindEraSummary().EraStarRequirement;
                // The table holds two stars per fixed line, so three lines give room for six; the
                // count is passed with the table, fallback label and star pool to RefreshEraGoals.
                int maxEraStarInEraGoalStarsTable = eraGoalStarsTable.FixedLinesCount * 2;

                Utils.GameUtils.EraStars.RefreshEraGoals(eraGoalStarsTable.UITransform, eraGoalFallbackCount.UITransform, eraGoalFallbackCount, allEraGoalStars, eraGoalStarSample, maxEraStarInEraGoalStarsTable, eraStarRequirement, currentEraStars);
                eraGoalTurnCountdown.UITransform.VisibleSelf = false;

                //Refresh instruction label text
                LocalizedStringParameter[] parameters = Utils.TextUtils.LocalizationParametersByLength[1];
                parameters[0] = new LocalizedStringParameter() { StringValue = eraStarRequirement.ToString(), FloatValue = eraStarRequirement };
                Helpers.TextUtils.SetParameterAsVariableFormat(ref parameters[0]);

                // Era index 0 uses its own prehistory wording; past eras use a text with no
                // requirement parameter.
                instructionLabel.Text = IsPresentEra ? Utils.TextUtils.Localize(EraIndex == 0 ? "%EmpireScreenEraGoalInstructionNowPrehistoryTitle" : "%EmpireScreenEraGoalInstructionNowTitle", parameters) : Utils.TextUtils.Localize("%EmpireScreenEraGoalInstructionPastTitle", false);
            }
        }

        protected override void Load()
        {
            // The button is loaded before the base load and its click is attached after it, then
            // detached before the base unload, so each load pairs with exactly one handler.
            eraGoalDebugButton.LoadIfNecessary();

            base.Load();

            eraGoalDebugButton.LeftClick += EraGoalDebugButton_LeftClick;
        }

        protected override void Unload()
        {
            eraGoalDebugButton.LeftClick -= EraGoalDebugButton_LeftClick;

            base.Unload();
        }

        #endregion EmpireScreen_CulturePanelSection Overrides
	}
}
