/*
 * Persona content entry showing a title label: the mapper's title, or error text built from the
 * entry name when the mapper is null. The base class handles the tooltip and visibility.
 */
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    public class LobbySlot_SettingsPanel_ArchetypeItem : LobbySlot_SettingsPanel_PersonaContentItem
    {
        [UnityEngine.SerializeField]
        private UILabel label = default;

        public override void Bind(Cyrotor.UI.UIMapper uiMapper, string name)
        {
            label.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText(name);
            base.Bind(uiMapper, name);
        }

        public override void Unbind()
        {
            base.Unbind();
            label.Text = string.Empty;
        }
    }
}
