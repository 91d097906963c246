/*
 * Color swatch entry that paints one palette color, blocks interaction when the color cannot be
 * picked, and reports its index through Selected. Bind stores the index and subscribes to the
 * toggle. Unbind detaches and resets the index to -1. Refresh updates an item that is already
 * bound.
 */
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class LobbySlot_SettingsPanel_ColorItem : Cyrotor.UI.UIComponent
    {
        [UnityEngine.HeaderAttribute("UI Components")]
        [UnityEngine.SerializeField]
        private SquircleToggleWithAdditionalBorder toggle = default;
        [UnityEngine.SerializeField]
        private UISquircleImage colorImage = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Interactables.UITooltip tooltip = default;
        /// <summary>
        /// -1 marks an unbound item; Bind stores the real position here.
        /// </summary>
        private int index = -1;

        public event System.Action<int> Selected;

        public void Unselect()
        {
            toggle.State = false;
        }

        public void Bind(Cyrotor.Mercury.Data.PaletteColor paletteColor, int index, bool isSelected, bool isPickable)
        {
            this.index = index;
            toggle.State = isSelected;
            UITransform.InteractiveSelf = isPickable;
            colorImage.UITransform.InteractiveSelf = isPickable;
            colorImage.Color = paletteColor.PrimaryColor;
            tooltip.Message = isPickable ? string.Empty : "%NewGameScreenColorDropdownUnpickableDescription";
            toggle.Switch += Toggle_Switch;
        }

        public void Unbind()
        {
            toggle.Switch -= Toggle_Switch;
            tooltip.Message = string.Empty;
            toggle.IconColor = Color.white;
            index = -1;
        }

        public void Refresh(bool isSelected, bool isPickable)
        {
            toggle.State = isSelected;
            UITransform.InteractiveSelf = isPickable;
            colorImage.UITransform.InteractiveSelf = isPickable;
            if (isSelected)
            {
                // Raised directly rather than through the toggle, so each refresh of a selected
                // swatch reports its index again.
                Selected?.Invoke(index);
            }
        }

        private void Toggle_Switch(Cyrotor.UI.Interactables.IUIToggle toggle, bool state)
        {
            // Only a switch to on is reported; turning the toggle off raises nothing.
            if (state)
            {
                Selected?.Invoke(index);
            }
        }
    }
}
