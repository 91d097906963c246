/*
 * Shows one ongoing diplomatic demand as a selectable line. Bind stores the demand's pool index
 * and morale gain and fills the title, morale label and tooltip from the localized demand gain.
 * Refresh updates the things that can change between refreshes: the map focus button, the category
 * picto and the obsolete markers and style tags. Unbind hides the line and clears its demand
 * index. Toggle switches are forwarded through Switched with that index, and the focus button
 * centers the camera on the tile found by the last Refresh.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.Mercury.Data;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.UI;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.UI;
    using Cyrotor.UI.Events;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Timers;
    using System;
    using UnityEngine;

    public class DiplomaticCrisisPanel_DemandLine : UIComponent
    {
        #region Fields

        [SerializeField] private UIButton focusButton;
        [SerializeField] private UIImage picto = null;
        [SerializeField] private UIImage obsoleteArrow = null;
        [SerializeField] private UIImage obsoletePicto = null;
        [SerializeField] private UILabel title = null;
        [SerializeField] private UILabel moraleLabel = null;
        [SerializeField] private UIToggle toggle = null;
        [SerializeField] private UITooltip tooltip = null;
        /// <summary>
        /// Rebuilt on every Refresh, so the tags always match the demand's current validity.
        /// </summary>
        [SerializeField] private StyleAdditionalTagListeners styleTagsListeners;

        /// <summary>
        /// The used tooltip target
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        /// <summary>
        /// -1 means the line is unbound. Unbind resets only this field; the morale gain and tile
        /// index keep their last values.
        /// </summary>
        private int demandIndex = -1;
        private FixedPoint onGoingDemandMoralGain = FixedPoint.Zero;
        /// <summary>
        /// Set by Refresh. It is -1 when the demand has no tile, and then the focus button is
        /// hidden.
        /// </summary>
        private int tileIndex = -1;
        #endregion

        #region Events

        /// <summary>
        /// Invoked when the line is selected or deselected
        /// </summary>
        public event Action<int, bool> Switched = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the index of the remembered demand
        /// </summary>
        public int DemandIndex => demandIndex;

        /// <summary>
        /// The demands panel sorts its lines by this value in descending order, so it must be set
        /// by Bind before sorting.
        /// </summary>
        public FixedPoint OngoingMoraleGain => onGoingDemandMoralGain;

        public bool State { get => toggle.State; set => toggle.State = value; }
        #endregion

        #region Methods

        /// <summary>
        /// Binds the line to the given demand
        /// </summary>
        public void Bind(ref DiplomaticDemandInfo demandInfo, FixedPoint onGoingDemandMoralGain)
        {
            this.demandIndex = demandInfo.PoolAllocationIndex;
            this.onGoingDemandMoralGain = onGoingDemandMoralGain;
            
            // Localization gets the counterpart empire. If the current empire is 2 and the demand
            // has MyEmpireIndex 2 and OtherEmpireIndex 5, then empire 5 is passed and
            // sawByMyEmpire is false.
            int empireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
            bool belongToMyEmpire = empireIndex == demandInfo.MyEmpireIndex;
            bool sawByMyEmpire = empireIndex == demandInfo.OtherEmpireIndex;
            GameUtils.Diplomacy.LocalizeDemandGain(demandInfo.DemandGainType, ref demandInfo.DemandGain, sawByMyEmpire, 
            (belongToMyEmpire ? demandInfo.OtherEmpireIndex : demandInfo.MyEmpireIndex), out string title, out string description);
            
            // Title & Description
            this.tooltipTarget.Title = title;
            this.tooltipTarget.Description = description;

            this.tooltipTarget.DebugInfo = demandInfo.GrievanceType.ToString() + " (" + demandInfo.Category.ToString() + ")";
            this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);

            // Title & Morale Gain
            this.title.Text = title;
            this.moraleLabel.Text = FixedPointExtension.Format(onGoingDemandMoralGain, 0, false, true) + " [Morale]";
            // A zero gain hides the label instead of showing a zero value.
            moraleLabel.UITransform.VisibleSelf = (onGoingDemandMoralGain != FixedPoint.Zero);

            // Display
            UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Releases all the memorized data of the demand
        /// </summary>
        public void Unbind()
        {
            UITransform.VisibleSelf = false;
            tooltip.Unbind();
            demandIndex = -1;
        }

        public void Refresh(ref DiplomaticDemandInfo demandInfo, bool isValid)
        {
            // Get tileIndex if demand has one
            this.tileIndex = GameUtils.Diplomacy.FindDemandTileIndex(ref demandInfo);
            // The tile lookup runs on every Refresh, so the button can appear or disappear while
            // the line stays bound.
            focusButton.UITransform.VisibleSelf = (tileIndex >= 0);

            // Refresh picto
            picto.Texture = GameUtils.Diplomacy.GetGrievancePicto(demandInfo.Category, true);
            // The picto always uses the valid variant. Obsolescence is shown by the arrow, the
            // obsolete picto and the Obsolete style tag instead.
            picto.enabled = picto.TextureRef.IsDefined;

            // Refresh obsolete
            obsoleteArrow.UITransform.VisibleSelf = !isValid;
            obsoletePicto.UITransform.VisibleSelf = !isValid;

            // Clearing first matters because lines are reused. A demand that becomes valid again
            // must lose its Obsolete tag.
            this.styleTagsListeners.ClearTags();
            if (!isValid)
            {
                this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Obsolete);
            }
            this.styleTagsListeners.ApplyTags();
        }

        /// <summary>
        /// Called when the component is being loaded.
        /// It loads the toggle and focus button and listens to them.
        /// </summary>
        protected override void Load()
        {
            // The toggle and button are loaded before base.Load and before the handlers are
            // subscribed.
            this.toggle.LoadIfNecessary();
            this.focusButton.LoadIfNecessary();
            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
            this.focusButton.LeftClick += this.FocusButton_LeftClick;
        }

        /// <summary>
        /// Called when the component is being unloaded.
        /// This removes the listeners present on the toggle and focus button
        /// </summary>
        protected override void Unload()
        {
            // Handlers are removed before base.Unload, mirroring the order in Load.
            this.toggle.Switch -= this.Toggle_Switch;
            this.focusButton.LeftClick -= this.FocusButton_LeftClick;
            base.Unload();
        }
        #endregion

        #region Callbacks

        private void Toggle_Switch(IUIToggle source, bool value)
        {
            // Sends the remembered demand index, which is -1 if the line was unbound.
            this.Switched?.Invoke(demandIndex, value);
        }

        private void FocusButton_LeftClick(IUIButton source)
        {
            // Uses the tile index from the last Refresh. The button is only visible when that
            // index is 0 or more.
            Presentation.PresentationCameraController.CenterCameraAt(tileIndex);
        }

        #endregion
    }
}
