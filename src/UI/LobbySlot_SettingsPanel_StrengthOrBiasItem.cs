/*
 * Persona content entry with a background and a pictogram. The three-argument Bind sets both
 * textures, with no pictogram when the mapper is null, then defers to the base Bind. Unbind clears
 * both textures after the base has run.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class LobbySlot_SettingsPanel_StrengthOrBiasItem : LobbySlot_SettingsPanel_PersonaContentItem
    {
        [UnityEngine.SerializeField]
        private UIImage background = default;
        [UnityEngine.SerializeField]
        private UIImage picto = default;

        public void Bind(Cyrotor.UI.UIMapper uiMapper, string name, Cyrotor.UI.UITexture backgroundTexure)
        {
            background.Texture = backgroundTexure;
            picto.Texture = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? Cyrotor.UI.UITexture.None;
            base.Bind(uiMapper, name);
        }

        public override void Unbind()
        {
            base.Unbind();
            background.Texture = Cyrotor.UI.UITexture.None;
            picto.Texture = Cyrotor.UI.UITexture.None;
        }
    }
}
