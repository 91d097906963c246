/*
 * List entry for one selectable persona. It shows the persona's name and avatar portrait, blocks
 * interaction when the persona cannot be picked, and raises Selected with itself and the persona.
 * The portrait comes from the picture service fetched in Load, so Bind needs Load to have run
 * first. If the picture is not ready at Bind, a loading indicator shows until SpecificUpdate's
 * polling gets the picture. Unbind clears the texture, name and persona and stops the polling.
 */
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Persona;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class LobbySlot_SettingsPanel_PersonaItem : Cyrotor.UI.UIComponent
    {
        [UnityEngine.HeaderAttribute("UI Components")]
        [UnityEngine.SerializeField]
        private SquircleToggleWithAdditionalBorder toggle = default;
        [UnityEngine.SerializeField]
        private UILabel personaName = default;
        [UnityEngine.SerializeField]
        private UIImage portrait = default;
        [UnityEngine.SerializeField]
        private UIShowable portraitShowable = default;
        [UnityEngine.SerializeField]
        private UIShowable loadingAvatarShowable = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Interactables.UITooltip tooltip = default;

        private AvailablePersona availablePersona;
        /// <summary>
        /// True while the portrait is still pending; SpecificUpdate polls only in this state.
        /// </summary>
        private bool waitingForPictureRequest;
        private Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest avatarPictureRequest;
        private IAvatarPictureService avatarPictureService;

        public event System.Action<LobbySlot_SettingsPanel_PersonaItem, AvailablePersona> Selected;

        public void Unselect()
        {
            toggle.State = false;
        }

        public void Bind(ref AvailablePersona availablePersona, ref AvatarSummary avatarSummary, bool isSelected, bool isPickable)
        {
            this.availablePersona = availablePersona;
            toggle.State = isSelected;
            UITransform.InteractiveSelf = isPickable;
            personaName.UITransform.InteractiveSelf = isPickable;

            if (availablePersona.IsPreset)
            {
                personaName.Text = availablePersona.PersonaSummary.PersonaContent.Name;
            }
            else
            {
                personaName.Text = availablePersona.Name.ToString();
            }

            // An empty name falls back to the key. For example, domain "Foo" and identifier 7 give
            // "Foo : 7".
            if(string.IsNullOrEmpty(personaName.Text))
            {
                personaName.Text = string.Format("{0} : {1}", availablePersona.PersonaSummary.Key.Domain, availablePersona.PersonaSummary.Key.UniqueIdentifier);
            }

            var avatarService = Cyrotor.Framework.Services.GetService<IAvatarService>();
            avatarPictureRequest = avatarPictureService.GetOrCreateLobbySlotAvatarPictureRequest(ref avatarSummary);
            portrait.UITransform.InteractiveSelf = isPickable;
            // FetchAvatarTexture returns true and has already set the portrait when the picture is
            // ready, so waiting is its negation.
            waitingForPictureRequest = !FetchAvatarTexture();
            if (waitingForPictureRequest)
            {
                // Picture not ready: the loading indicator replaces the portrait at once, without
                // animation.
                portraitShowable.Hide(true);
                loadingAvatarShowable.Show(true);
            }
            else
            {
                // On success FetchAvatarTexture has already begun an animated swap; these instant
                // calls settle the final state immediately.
                loadingAvatarShowable.Hide(true);
                portraitShowable.Show(true);
            }

            toggle.Switch += Toggle_Switch;
            tooltip.Message = isPickable ? string.Empty : "%NewGameScreenPersonaDropdownUnpickableDescription";
        }

        public void Unbind()
        {
            tooltip.Message = string.Empty;
            toggle.Switch -= Toggle_Switch;
            loadingAvatarShowable.Hide(false);
            portrait.Texture = Cyrotor.UI.UITexture.None;
            personaName.Text = string.Empty;
            UITransform.InteractiveSelf = false;
            waitingForPictureRequest = false;
            availablePersona = default(AvailablePersona);
        }

        public void Refresh(bool isSelected, bool isPickable)
        {
            toggle.State = isSelected;
            UITransform.InteractiveSelf = isPickable;
            portrait.UITransform.InteractiveSelf = isPickable;
            personaName.UITransform.InteractiveSelf = isPickable;
            if (isSelected)
            {
                // Raised directly, so each refresh of a selected item reports it again to
                // listeners.
                Selected?.Invoke(this, availablePersona);
            }
        }

        /// <summary>
        /// Retries the fetch only while a picture is pending. Once it succeeds the flag clears, and
        /// later calls do nothing.
        /// </summary>
        public void SpecificUpdate()
        {
            if (waitingForPictureRequest)
            {
                waitingForPictureRequest = !FetchAvatarTexture();
            }
        }

        protected override void Load()
        {
            base.Load();
            avatarPictureService = Cyrotor.Framework.Services.GetService<IAvatarPictureService>();
        }

        protected override void Unload()
        {
            avatarPictureService = null;
            base.Unload();
        }

        private bool FetchAvatarTexture()
        {
            // When the picture is ready, the portrait takes the texture and the loading indicator
            // swaps out with animation. Otherwise nothing changes, and false tells the caller to
            // try again.
            if (avatarPictureService.TryGetLobbySlotAvatarPicture(avatarPictureRequest, out var picture))
            {
                portrait.Texture = picture;
                loadingAvatarShowable.Hide(false);
                portraitShowable.Show(false);
                return true;
            }

            return false;
        }

        private void Toggle_Switch(IUIToggle toggle, bool state)
        {
            if (state)
            {
                Selected?.Invoke(this, availablePersona);
            }
        }
    }
}
