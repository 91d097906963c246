/*
 * An action appendix that shows a unit count, or a count over a maximum, in a label, and hides
 * itself when the input is out of range.
 */
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class ActionItem_AvailableUnits : UIComponent, IActionAppendix
    {
        [SerializeField]
        private UILabel availableUnitsLabel;

        public void Refresh(int availableUnits)
        {
            // A negative count hides the appendix and leaves the label text unchanged; zero is
            // still shown.
            var is_visible = availableUnits >= 0;
            this.UITransform.VisibleSelf = is_visible;
            if (!is_visible)
                return;

            this.availableUnitsLabel.Text = Utils.FormatUtils.FormatCost(availableUnits, UIResourceType.Units);
        }

        public void Refresh(int availableUnits, int maximumUnits)
        {
            // This overload also needs a positive maximum. For example, (3, 0) hides the appendix,
            // while (3, 5) shows the ratio from FormatRatio wrapped by FormatCost.
            var is_visible = availableUnits >= 0 && maximumUnits > 0;
            this.UITransform.VisibleSelf = is_visible;
            if (!is_visible)
                return;

            this.availableUnitsLabel.Text = Utils.FormatUtils.FormatCost(Utils.FormatUtils.FormatRatio(availableUnits, maximumUnits), UIResourceType.Units);
        }

        void IActionAppendix.LoadIfNecessary()
        {
            base.LoadIfNecessary();
        }
    }
}
