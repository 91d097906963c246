/*
 * Holds the label and tooltip that a drop-list text entry displays.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
    public class DropListItemText : UIComponent
    {
        public UILabel Label;
        public UITooltip Tooltip;
    }
}
