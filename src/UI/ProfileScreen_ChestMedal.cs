/*
 * Shows a chest medal for a droppable modifier. The recto mask image comes from that modifier's UI
 * mapper, the optional verso image shows an avatar element, and a Disabled style tag greys the
 * medal out. The overview panel calls BindRecto and RefreshStyle on each droppables refresh;
 * Unbind clears both images and the modifier.
 */
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ProfileScreen_ChestMedal : UIAbstractShowable
    {
        [SerializeField]
        private StyleAdditionalTagListeners styleTagListeners;

        [HeaderAttribute("Recto")]
        [SerializeField]
        private UIAbstractImage maskImage;

        [HeaderAttribute("Verso Optionnal")]
        [SerializeField]
        private UIAbstractImage dropImage;

        private DroppableModifiers droppableModifier = DroppableModifiers.Unknown;

        public bool IsBound => droppableModifier != DroppableModifiers.Unknown;

        private bool HasVerso => dropImage != null;

        /// <summary>
        /// Rebinding the same modifier returns early. The modifier is stored before the mapper
        /// lookup, so a modifier whose mapper is missing is remembered, and a later call with that
        /// same modifier is skipped.
        /// </summary>
        public void BindRecto(DroppableModifiers modifier, UIMapper uiMapper = null)
        {
            if (droppableModifier == modifier)
            {
                return;
            }
            droppableModifier = modifier;
            if (uiMapper == null && !Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper(modifier, out uiMapper))
            {
                Diagnostics.LogError($"[ProfileScreen_DroppableMedal] Missing UIMapper for DroppableModifier enum value '{modifier}'.");
                return;
            }
            maskImage.Texture = uiMapper.GetImage(Helpers.DataUtils.ImageSize.ChestMask);
            // If the mapper has no defined chest mask, the mask falls back to the image of the
            // Default modifier.
            if (!maskImage.TextureRef.IsDefined)
            {
                uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(DroppableModifiers.Default);
                maskImage.Texture = uiMapper.GetImage(Helpers.DataUtils.ImageSize.ChestMask);
            }
        }

        public void BindVerso(StaticString avatarElementName)
        {
            UIMapper uIMapper = Utils.DataUtils.GetUIMapper(avatarElementName);
            dropImage.Texture = uIMapper.GetImage(Helpers.DataUtils.ImageSize.Large);
        }

        /// <summary>
        /// Tags are cleared and reapplied on every call, so passing false removes an earlier
        /// Disabled tag.
        /// </summary>
        public void RefreshStyle(bool disabled)
        {
            styleTagListeners.ClearTags();
            if (disabled)
            {
                styleTagListeners.AddTag(UIReactivityState.Key.Disabled);
            }
            styleTagListeners.ApplyTags();
        }

        public void Unbind()
        {
            if (HasVerso)
            {
                dropImage.Texture = UITexture.None;
            }
            maskImage.Texture = UITexture.None;
            droppableModifier = DroppableModifiers.Unknown;
        }

        /// <summary>
        /// Requests showing only when the medal is not already visible. A non-instant call is also
        /// skipped while it is already shown, whereas an instant one is still requested. Hide
        /// mirrors this logic.
        /// </summary>
        public new void Show(bool instant = false)
        {
            if (base.Visibility != VisibilityState.Visible && (instant || !base.Shown))
            {
                RequestShow(instant);
            }
        }

        public new void Hide(bool instant = false)
        {
            if (base.Visibility != VisibilityState.Hidden && (instant || !base.Hidden))
            {
                RequestHide(instant);
            }
        }

        protected override void Load()
        {
            base.Load();
            styleTagListeners.Reload();
        }

        protected override void Unload()
        {
            styleTagListeners.Unload();
            base.Unload();
        }
    }
}
