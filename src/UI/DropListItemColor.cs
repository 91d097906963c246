/*
 * Holds references to a color drop-list entry's tinted background, icon and tooltip.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
    public class DropListItemColor : UIComponent
    {
        public UIAbstractImage ColoredBackground;
        public UIAbstractImage Icon;
        public UITooltip Tooltip;
    }
}
