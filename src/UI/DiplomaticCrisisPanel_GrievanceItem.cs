using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.Mercury.Data;
    using Cyrotor.Mercury.Data.Tutorial;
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
    /// Shows a grievance with its picto, a remaining duration gauge, an optional label and toggle,
    /// and tutorial tags.
    /// </summary>
    public class DiplomaticCrisisPanel_GrievanceItem : UIComponent
    {
        #region Fields

        [SerializeField] private UIImage picto = null;
        [SerializeField] private CircularGauge durationGauge = null;
        [SerializeField, Tooltip("Optional")] private UILabel durationLabel = null;
        [SerializeField, Tooltip("Optional")] private UIToggle toggle = null;
        [SerializeField] private UITooltip tooltip = null;

        /// <summary>
        /// The used tooltip target
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        private int diplomaticGrievanceIndex = -1;
        private int diplomaticGrievanceEmpireIndex = -1;
        /// <summary>
        /// -1 means no duration; Refresh recomputes it from the current turn.
        /// </summary>
        private int numberOfRemainingTurns = -1;
        private int maxDuration = -1;
        #endregion

        #region Events

        /// <summary>
        /// Invoked when the component is selected
        /// </summary>
        public event Action<int> OnSelected = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the index of the remembered diplomaticGrievance
        /// </summary>
        public int GrievanceIndex => diplomaticGrievanceIndex;

        /// <summary>
        /// Gets the empire index of the owner of the remembered diplomaticGrievance
        /// </summary>
        public int GrievanceEmpireIndex => diplomaticGrievanceEmpireIndex;

        /// <summary>
        /// Gets the number of remaining turns of the remembered diplomaticGrievance
        /// </summary>
        public int NumberOfRemainingTurns => numberOfRemainingTurns;

        /// <summary>
        /// Gets or sets whether the component is selected or not
        /// </summary>
        public bool State { get { return toggle.State; } set { toggle.State = value; } }
        #endregion

        #region Methods

        /// <summary>
        /// Binds the component to the given grievance
        /// </summary>
        public void Bind(ref DiplomaticGrievanceInfo grievanceInfo)
        {
            this.diplomaticGrievanceIndex = grievanceInfo.PoolAllocationIndex;
            this.diplomaticGrievanceEmpireIndex = grievanceInfo.MyEmpireIndex;
            this.maxDuration = grievanceInfo.MaxDuration;
            var uiDataReferer = DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceInfo.GrievanceType);

            // Title & Description
            this.tooltipTarget.Title = uiDataReferer?.Title ?? TextUtils.ErrorText(grievanceInfo.GrievanceType.ToString());
            this.tooltipTarget.Description = uiDataReferer?.Description ?? "Missing UIMapper";

            this.tooltipTarget.DebugInfo = $"{grievanceInfo.GrievanceType.ToString()} ({grievanceInfo.Category.ToString()}) - [turn] {grievanceInfo.TurnWhenObserved}";
            this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);

            // Display
            UITransform.VisibleSelf = true;
            // A grievance overridden by a demand is shown but can't be interacted with.
            UITransform.InteractiveSelf = !grievanceInfo.OverridedByDemand;

            // Tutorial
            if (Stamp.IsLoaded)
            {
                Stamp.ClearTags();

                // The tutorial tag tells the local empire's grievances apart from those of other
                // empires.
                if (grievanceInfo.MyEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                {
                    Stamp.AddTag(TutorialTags.DiplomacyLocalEmpireTag);
                }
                else
                {
                    Stamp.AddTag(TutorialTags.DiplomacyOtherEmpireTag);
                }
            }
        }

        /// <summary>
        /// Releases all the memorized data of the grievance to remove
        /// </summary>
        public void Unbind()
        {
            UITransform.VisibleSelf = false;
            tooltip.Unbind();
            diplomaticGrievanceIndex = -1;
            // diplomaticGrievanceEmpireIndex and numberOfRemainingTurns are left as they were.
            maxDuration = -1;

            if (Stamp.IsLoaded)
            {
                Stamp.ClearTags();
            }
        }

        public void Refresh(ref DiplomaticGrievanceInfo grievanceInfo, bool isValid)
        {
            RefreshPicto(grievanceInfo.Category, isValid);

            // Refresh Duration
            this.numberOfRemainingTurns = maxDuration >= 0 ? maxDuration - (Snapshots.GameSnapshot.PresentationData.CurrentTurn - grievanceInfo.TurnWhenObserved) : -1;
            // A max of 1 or less shows no gauge; this also avoids dividing by zero.
            bool durationDefined = maxDuration > 1;
            if (durationDefined)
            {
                // Example: 7 of 10 gives a gauge at 0.7.
                durationGauge.MainValue = (float)numberOfRemainingTurns / maxDuration;
            }
            // The gauge's parent is toggled, so whatever surrounds the gauge is hidden along with
            // it.
            durationGauge.UITransform.Parent.VisibleSelf = durationDefined;

            if (durationLabel != null)
            {
                // Without a max duration, int.MaxValue is passed to the formatter.
                durationLabel.Text = FormatUtils.FormatDuration(maxDuration >= 0 ? numberOfRemainingTurns : int.MaxValue, true);
            }
        }

        /// <summary>
        /// Called when the component is being loaded.
        /// It loads the toggle and listens to its switch.
        /// </summary>
        protected override void Load()
        {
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
                this.toggle.Switch -= this.Toggle_Switch;
            }
            base.Unload();
        }


        private void RefreshPicto(DiplomaticGrievanceCategory grievanceCategory, bool isValid)
        {
            picto.Texture = GameUtils.Diplomacy.GetGrievancePicto(grievanceCategory, isValid);
            picto.enabled = picto.TextureRef.IsDefined;
        }
        #endregion

        #region Callbacks

        private void Toggle_Switch(IUIToggle source, bool state)
        {
            // The tutorial is told about the interaction before listeners get the selection.
            Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
            this.OnSelected?.Invoke(diplomaticGrievanceIndex);
        }

        #endregion
    }
}
