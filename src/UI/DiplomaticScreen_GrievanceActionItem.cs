/*
 * Shows one grievance action as a labeled button with a title-and-description tooltip. Bind fills
 * the label and tooltip from the action's UI mapper, falling back to error text, makes the item
 * visible and, when the stamp is loaded, replaces its tutorial tags; Unbind reverses this and
 * resets the action to None. Refresh sets visibility, interactivity and the tooltip's failure text
 * from the failure flags at a grievance index. Clicks are first reported to the tutorial
 * controller and then raised through OnClick with the bound action; Load and Unload attach and
 * detach that handler.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI
{
    public class DiplomaticScreen_GrievanceActionItem : UIComponent
    {
        public static readonly DiplomaticActionFailureFlags DiscardingFailureFlags =
            (DiplomaticActionFailureFlags)191L;
        
        [UnityEngine.SerializeField]
        private UILabel label;
        
        [UnityEngine.SerializeField]
        private UIButton button;
        
        [UnityEngine.SerializeField]
        private UITooltip tooltip;
        
        /// <summary>
        /// One tooltip data object reused for every binding; Bind sets the title and description
        /// and binds the tooltip to it, and Refresh sets the failures and debug text.
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        
        /// <summary>
        /// DiplomaticGrievanceAction represented by this UI item
        /// </summary>
        public DiplomaticGrievanceAction DiplomaticGrievanceAction { get; private set; } = DiplomaticGrievanceAction.None;
        
        /// <summary>
        /// Triggered when the button is clicked
        /// </summary>
        public event Action<DiplomaticGrievanceAction> OnClick;
        
        public void Bind(DiplomaticGrievanceAction diplomaticGrievanceAction)
        {
            DiplomaticGrievanceAction = diplomaticGrievanceAction;

            var enumUIMapper =
                Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticGrievanceAction);

            // Update the label of the button
            label.Text = enumUIMapper?.GetActionButtonLabel() ??
                         Utils.TextUtils.ErrorText(diplomaticGrievanceAction.ToString());

            // Update tooltip
            tooltipTarget.Title = enumUIMapper?.Title ??
                                  Utils.TextUtils.ErrorText(diplomaticGrievanceAction.ToString());
            tooltipTarget.Description = enumUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing DiplomaticActionUIMapper");

            tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
            UITransform.VisibleSelf = true;

            // Tutorial stamp tags
            if (!Stamp.IsLoaded) return;
            // Tags from a previous binding are cleared before the action's tag is added; when the
            // helper returns StaticString.Empty, the stamp is left with no tags.
            Stamp.ClearTags();
            // Add the tutorial tag of the action.
            StaticString diplomaticGrievanceActionStaticString =
                TutorialHelper.GetDiplomaticGrievanceActionStaticString(diplomaticGrievanceAction);
            if (diplomaticGrievanceActionStaticString != StaticString.Empty)
            {
                Stamp.AddTag(diplomaticGrievanceActionStaticString);
            }
        }

        public void Unbind()
        {
            tooltip.Unbind(true);
            UITransform.VisibleSelf = false;
            DiplomaticGrievanceAction = DiplomaticGrievanceAction.None;

            // Clear tutorial stamp tags
            if (Stamp.IsLoaded)
            {
                Stamp.ClearTags();
            }
        }

        /// <summary>
        /// Example: with three entries in FailureFlagsPerAvailableGrievance, indices 0 to 2 show
        /// the item and 3 or -1 hide it; a hidden item keeps its previous interactivity and tooltip
        /// failures.
        /// </summary>
        public void Refresh(ref DiplomaticGrievanceActionInfo diplomaticActionInfo, int grievanceIndex)
        {
            // The item is shown only for a valid grievance index
            var grievanceSatisfied = 
                grievanceIndex >= 0 && grievanceIndex < diplomaticActionInfo.FailureFlagsPerAvailableGrievance.Length;
            
            UITransform.VisibleSelf = grievanceSatisfied;

            if (grievanceSatisfied)
            {
                var actionFailureFlagsAtIndex = diplomaticActionInfo.FailureFlagsPerAvailableGrievance[grievanceIndex];
                // The button is clickable only when no failure flag is set; otherwise the
                // translated failures in the tooltip list the reasons.
                UITransform.InteractiveSelf = actionFailureFlagsAtIndex == DiplomaticGrievanceActionFailureFlags.None;
                tooltipTarget.DebugInfo = actionFailureFlagsAtIndex.ToString();
                tooltipTarget.Failures = ((IFailureWorker)FailureUtils.GenerateFailures<DiplomaticGrievanceActionFailureFlags>(actionFailureFlagsAtIndex)).Translate(false);
            }
        }

        protected override void Load()
        {
            // The button is loaded before the click handler is attached; Unload detaches the
            // handler before the base unload runs.
            button.LoadIfNecessary();
            base.Load();
            button.LeftClick += ButtonClickedCallback;
        }

        protected override void Unload()
        {
            button.LeftClick -= ButtonClickedCallback;
            base.Unload();
        }

        /// <summary>
        /// What happens when our UI item is Clicked
        /// </summary>
        private void ButtonClickedCallback(IUIButton source)
        {
            // The tutorial controller is told about the interaction before any OnClick listener
            // runs.
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
            OnClick?.Invoke(DiplomaticGrievanceAction);
        }
    }
}
