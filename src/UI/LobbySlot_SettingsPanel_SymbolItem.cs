/*
 * Symbol entry that shows one empire symbol's texture as the toggle icon and raises Selected with
 * itself and the definition. Bind makes the item visible and subscribes to the toggle. Unbind
 * hides it, clears the icon and detaches. An unpickable symbol keeps its icon but takes no
 * interaction and shows a tooltip.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
    public class LobbySlot_SettingsPanel_SymbolItem : Cyrotor.UI.UIComponent
    {
        [UnityEngine.HeaderAttribute("UI Components")]
        [UnityEngine.SerializeField]
        private SquircleToggleWithAdditionalBorder toggle = default;
        [UnityEngine.SerializeField]
        private UITooltip tooltip = default;
        /// <summary>
        /// Set by Bind and null after Unbind; this is the value Selected carries.
        /// </summary>
        private EmpireSymbolDefinition empireSymbolDefinition = default;

        public event System.Action<LobbySlot_SettingsPanel_SymbolItem, EmpireSymbolDefinition> Selected;

        public void Unselect()
        {
            toggle.State = false;
        }

        public void Bind(EmpireSymbolDefinition empireSymbolDefinition, int index, bool isSelected, bool isPickable)
        {
            this.empireSymbolDefinition = empireSymbolDefinition;
            toggle.Icon = empireSymbolDefinition.Texture;
            toggle.State = isSelected;
            UITransform.InteractiveSelf = isPickable;
            UITransform.VisibleSelf = true;
            tooltip.Message = isPickable ? string.Empty : "%NewGameScreenSymbolLockedByAnotherPlayerDescription";
            // Each Bind adds one handler, so Bind and Unbind must alternate, or one switch raises
            // Selected several times.
            toggle.Switch += Toggle_Switch;
        }

        public void Unbind()
        {
            toggle.Switch -= Toggle_Switch;
            tooltip.Message = string.Empty;
            UITransform.VisibleSelf = false;
            toggle.Icon = Cyrotor.UI.UITexture.None;
            empireSymbolDefinition = null;
        }

        public void Refresh(bool isSelected, bool isPickable)
        {
            toggle.State = isSelected;
            UITransform.InteractiveSelf = isPickable;
            if (isSelected)
            {
                // Raised directly, so each refresh of a selected symbol reports it again.
                Selected?.Invoke(this, empireSymbolDefinition);
            }
        }

        private void Toggle_Switch(IUIToggle toggle, bool state)
        {
            if (state)
            {
                Selected?.Invoke(this, empireSymbolDefinition);
            }
        }
    }
}
