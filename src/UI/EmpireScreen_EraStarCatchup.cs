/*
 * Shows the era-star catch-up progress for one era in the culture panel: how many catch-up stars
 * have been earned, a medal picture for the level reached, and the turns left until the next star.
 * Bind and Refresh both read the era's catch-up info and pass it to one private Refresh, which
 * fills the labels, the shared tooltip content and the effects. The effects are the medal effects
 * built in Load and a star effect that plays on the turn a star is earned. The whole section hides
 * when no catch-up definition is named, and the content is swapped for a message when the feature
 * is off.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

using Cyrotor.Framework;

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.UIFx;
using System.Collections;

namespace Cyrotor.Mercury.UI
{
	public class EmpireScreen_EraStarCatchup : EmpireScreen_CulturePanelSection
	{
        #region Fields

        [SerializeField]
        private UITransform content = null;

        [SerializeField]
        private UILabel title = null;

        [SerializeField]
        private UILabel starsCountLabel = null;

        [SerializeField]
        private UIImage starsCountPicto = null;

        [SerializeField]
        private UIFxRenderer starFx = null;

        [SerializeField]
        private UITransform eraMedal = null;

        [SerializeField]
        private UIImage eraMedalPicto = null;

        [SerializeField]
        private UILabel progressLabel = null;

        [SerializeField]
        private UITooltip tooltip = null;

        [SerializeField]
        private UITransform messageIfDisabled = null;

        [Header("Fx")]
        [SerializeField]
        [DatatableElementReference(typeof(UIFxDefinition))]
        private Cyrotor.Framework.DatatableElementReference[] eraMedalFxReferences = null;

        /// <summary>
        /// Medal effects created in Load under the medal transform and refreshed from the level and
        /// unlock turns.
        /// </summary>
        private Cyrotor.Mercury.UI.UIFx.UIFxContinuousData[] allEraMedalFxs = null;

        /// <summary>
        /// Tracks whether the star effect is running, so StartOrStopFX only acts when the wanted
        /// state changes.
        /// </summary>
        private bool isPlayingStarFx = false;

        #endregion Fields

        #region Fields

        /// <summary>
        /// Bound once to the tooltip in Bind. Refresh then edits this same object, so the tooltip
        /// shows the latest title, description and debug line.
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();

        #endregion Fields

        #region EmpireScreen_CulturePanelSection Overrides

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Show or hide the content vs the message depending on whether the fame/ ages are feature locked.
            bool enabledFeature = ScenarioUtils.IsEraStarCatchupEnabled;
            content.VisibleSelf = enabledFeature;
            messageIfDisabled.VisibleSelf = !enabledFeature;
        }

        public override void Bind(int eraIndex)
        {
            base.Bind(eraIndex);

            Refresh(ref this.FindEraStarCatchupInfo(), true);
            tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
        }

        public override void Unbind()
        {
            tooltip.Unbind(true);
            
            base.Unbind();
        }

        public override void Refresh()
        {
            // When the feature is locked nothing is refreshed and the content stays hidden behind
            // the message.
            if(!ScenarioUtils.IsEraStarCatchupEnabled)
            {
                return;
            }

            Refresh(ref this.FindEraStarCatchupInfo(), false);
        }

        protected override void Load()
        {
            eraMedalPicto.LoadIfNecessary();

            base.Load();

            // Sets up medal effects under the medal transform from the configured effect
            // references, storing them in allEraMedalFxs.
            PresentationUtils.EraStars.SetupEraMedalFxs(eraMedal.transform, 3, ref allEraMedalFxs, eraMedalFxReferences);
        }

        protected override void Unload()
        {
            allEraMedalFxs = null;

            base.Unload();
        }

        #endregion EmpireScreen_CulturePanelSection Overrides

        #region Methods

        private void Refresh(ref EraStarCatchupInfo eraStarCatchupInfo, bool instant)
        {
            if(StaticString.IsNullOrEmpty(eraStarCatchupInfo.EraStarCatchupDefinitionName))
            {
                this.UITransform.VisibleSelf = false;
                return;
            }

            //Refresh stars
            bool inProcess = eraStarCatchupInfo.Level >= 0 && eraStarCatchupInfo.PointsPerTurn > FixedPoint.Epsilon;
            if (eraStarCatchupInfo.Level > 0)
            {
                // A non-breaking space keeps the x and the star count together, as in x 2.
                starsCountLabel.Text = $"x{'\u00A0'}{eraStarCatchupInfo.Level}";
                starsCountLabel.UITransform.VisibleSelf = true;
                starsCountPicto.StyleController.SetAdditionalTags(Utils.GameUtils.EraStars.EraStarUnlockedTag, false);
            }
            else
            {
                starsCountLabel.UITransform.VisibleSelf = false;
                starsCountPicto.StyleController.ClearAdditionalTags(false);
            }

            if (inProcess)
            {
                // Turns left are rounded up: threshold 100, score 70 and 8 points per turn give
                // 30/8 = 3.75, shown as 4 turns.
                int progressCountDown = (int)FixedPoint.Ceiling((eraStarCatchupInfo.Threshold - eraStarCatchupInfo.Score) / eraStarCatchupInfo.PointsPerTurn);
                progressLabel.Text = Utils.TextUtils.Localize("%EmpireScreenEraStarCatchupProgress", Utils.FormatUtils.FormatDuration(progressCountDown, true), false);
            }
            progressLabel.UITransform.VisibleSelf = inProcess;

            //Refresh picto and localization
            var eraStarCatchupMapper = Utils.DataUtils.GetUIMapper(eraStarCatchupInfo.EraStarCatchupDefinitionName);
            if (eraStarCatchupMapper != null)
            {
                eraMedalPicto.Texture = Utils.GameUtils.EraStars.FindPicto(eraStarCatchupMapper, eraStarCatchupInfo.Level);
                // The medal picture is hidden when no texture is found for this level.
                eraMedalPicto.enabled = eraMedalPicto.TextureRef.IsDefined;

                title.Text = eraStarCatchupMapper.Title;
                tooltipTarget.Title = eraStarCatchupMapper.Title;
                // When no progress is being made, the description falls back to the alternate
                // catch-up text key.
                tooltipTarget.Description = inProcess ? Utils.TextUtils.Localize(eraStarCatchupMapper.Description, Utils.FormatUtils.FormatDuration((int)FixedPoint.Ceiling((eraStarCatchupInfo.Threshold - eraStarCatchupInfo.Score) / eraStarCatchupInfo.PointsPerTurn), true), false) : "%Fame_EraStar_CatchupAltDescription";
            }
            else
            {
                eraMedalPicto.enabled = false;
                title.Text = eraStarCatchupInfo.EraStarCatchupDefinitionName.ToString();
                tooltipTarget.Title = eraStarCatchupInfo.EraStarCatchupDefinitionName.ToString();
                tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
            }
            tooltipTarget.DebugInfo = $"{eraStarCatchupInfo.EraStarCatchupDefinitionName.ToString()} - {eraStarCatchupInfo.Score}/{eraStarCatchupInfo.Threshold} - {eraStarCatchupInfo.PointsPerTurn} per [turn]";

            //Refresh tab
            SetAsActive(inProcess && IsPresentEra);

            //Refresh Fx
            RefreshFxs(ref eraStarCatchupInfo);

            this.UITransform.VisibleSelf = true;
        }

        private void RefreshFxs(ref EraStarCatchupInfo eraStarCatchupInfo)
        {
            // The star effect plays only on the turn the latest level was earned; at level 2 that
            // is UnlockTurn[1] matching the current turn.
            bool shouldPlayStarFx = eraStarCatchupInfo.Level > FixedPoint.Zero && eraStarCatchupInfo.UnlockTurn[eraStarCatchupInfo.Level - 1] == Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            FXUtils.StartOrStopFX(starFx, shouldPlayStarFx, ref isPlayingStarFx);

            PresentationUtils.EraStars.RefreshEraMedalFx(eraStarCatchupInfo.Level, eraStarCatchupInfo.UnlockTurn, ref allEraMedalFxs);
        }

        #endregion Methods
	}
}
