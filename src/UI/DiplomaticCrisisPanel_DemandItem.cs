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

    /// <summary>
    /// Shows one demand as a picto with an optional morale label and toggle; Bind fills the data,
    /// Refresh only updates the picto.
    /// </summary>
    public class DiplomaticCrisisPanel_DemandItem : UIComponent
    {
        #region Fields

        [SerializeField] private UIImage picto = null;
        /// <summary>
        /// May be left unassigned; Bind skips the morale text when it is null.
        /// </summary>
        [SerializeField, Tooltip("Optional")] private UILabel moralLabel = null;
        /// <summary>
        /// May be left unassigned; State then reads false, but setting State would throw.
        /// </summary>
        [SerializeField, Tooltip("Optional")] private UIToggle toggle = null;
        [SerializeField] private UITooltip tooltip = null;

        /// <summary>
        /// The used tooltip target
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        /// <summary>
        /// -1 means no demand is bound; Unbind restores it.
        /// </summary>
        private int demandIndex = -1;
        private int demandEmpireIndex = -1;

        #endregion

        #region Events

        /// <summary>
        /// Invoked when the component is selected
        /// </summary>
        public event Action<int> OnSelected = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the index of the remembered demand
        /// </summary>
        public int DemandIndex => demandIndex;

        /// <summary>
        /// Gets the empire index of the owner of the demand
        /// </summary>
        public int DemandEmpireIndex => demandEmpireIndex;

        /// <summary>
        /// Gets or sets whether the component is selected or not
        /// </summary>
        public bool State { get { return toggle?.State ?? false; } set { toggle.State = value; } }
        #endregion

        #region Methods

        /// <summary>
        /// Binds the component to the given demand
        /// </summary>
        public void Bind(ref DiplomaticDemandInfo demandInfo, FixedPoint moralGain)
        {
            // The pool allocation index is what OnSelected reports, so it has to be stored before
            // any selection can fire.
            this.demandIndex = demandInfo.PoolAllocationIndex;
            this.demandEmpireIndex = demandInfo.MyEmpireIndex;
            // A grievance type without a UI mapper gives null here; the title and description
            // below then fall back to error text instead of failing.
            var uiDataReferer = DataUtils.EnumUIMappers.GetEnumUIMapper(demandInfo.GrievanceType);

            // Title & Description
            this.tooltipTarget.Title = uiDataReferer?.Title ?? TextUtils.ErrorText(demandInfo.GrievanceType.ToString());
            this.tooltipTarget.Description = uiDataReferer?.Description ?? "Missing UIMapper";

            // Holds the grievance type and category in the tooltip's debug info.
            this.tooltipTarget.DebugInfo = demandInfo.GrievanceType.ToString() + " (" + demandInfo.Category.ToString() + ")";
            this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);

            // Moral gain
            if (this.moralLabel != null)
            {
                // Formatted with no decimals, followed by the morale tag.
                this.moralLabel.Text = FixedPointExtension.Format(moralGain, 0, false, true) + " [Morale]";
                // A zero gain hides the label but its text is still written, so a later non-zero
                // gain only needs a new Bind.
                this.moralLabel.UITransform.VisibleSelf = (moralGain != FixedPoint.Zero);
            }

            // Display
            UITransform.VisibleSelf = true;
            // Bind sets the item visible and interactive again, since Unbind hides it.
            UITransform.InteractiveSelf = true;
        }

        /// <summary>
        /// Releases all the memorized data of the demand
        /// </summary>
        public void Unbind()
        {
            // The toggle's state is left as it is; the owner has to reset State when it reuses the
            // item.
            UITransform.VisibleSelf = false;
            tooltip.Unbind();
            demandIndex = -1;
            demandEmpireIndex = -1;
        }

        /// <summary>
        /// isValid only chooses the picto variant; the tooltip and morale keep their Bind values.
        /// </summary>
        public void Refresh(ref DiplomaticDemandInfo demandInfo, bool isValid)
        {
            RefreshPicto(demandInfo.Category, isValid);
        }

        /// <summary>
        /// Called when the component is being loaded.
        /// It loads the toggle and listens to its switch.
        /// </summary>
        protected override void Load()
        {
            // The toggle is loaded before base.Load so that it is ready when the Switch handler is
            // attached below.
            this.toggle?.LoadIfNecessary();
            base.Load();
            
            if (this.toggle != null)
            {
                this.toggle.Switch += this.Toggle_Switch;
            }
        }

        /// <summary>
        /// Called when the component is being unloaded.
        /// This removes the listener present on the toggle
        /// </summary>
        protected override void Unload()
        {
            if (this.toggle != null)
            {
                // Detached before base.Unload, reversing the order used in Load.
                this.toggle.Switch -= this.Toggle_Switch;
            }
            base.Unload();
        }

        private void RefreshPicto(DiplomaticGrievanceCategory grievanceCategory, bool isValid)
        {
            picto.Texture = GameUtils.Diplomacy.GetGrievancePicto(grievanceCategory, isValid);
            // With no texture for this category and validity, the image is disabled instead of
            // drawing an empty texture.
            picto.enabled = picto.TextureRef.IsDefined;
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Fires on both selection and deselection and carries only the demand index, not the new
        /// state.
        /// </summary>
        private void Toggle_Switch(IUIToggle source, bool state)
        {
            this.OnSelected?.Invoke(demandIndex);
        }

        #endregion
    }
}
