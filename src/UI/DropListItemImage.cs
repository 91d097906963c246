/*
 * Holds the image and tooltip that a drop-list image entry displays.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
    public class DropListItemImage : UIComponent
    {
        public UIAbstractImage Image;
        public UITooltip Tooltip;
    }
}
