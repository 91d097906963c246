/*
 * Fills one row of the badge updates tooltip. Refresh sets the title, description and pictogram
 * from the badge's UI mapper, then applies a style tag chosen by level. A missing mapper falls
 * back to error text and no texture. Load and Unload tie reloading and unloading the style tag
 * listeners to the component lifecycle.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class DiplomaticBadgeUpdatesTooltipBrick_Item : UIComponent
    {
        [SerializeField]
        UIImage picto;

        [SerializeField]
        UILabel title;

        [SerializeField]
        UILabel description;

        [SerializeField]
        StyleAdditionalTagListeners styleTagsListeners;

        public void Refresh(DiplomaticBadge diplomaticBadge, int level)
        {
            var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticBadge);
            this.title.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText(diplomaticBadge.ToString());
            this.description.Text = uiMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper {diplomaticBadge.ToString()} - Level {level.ToString()}");
            this.picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            // Disables the image when the mapper supplied no defined texture.
            this.picto.enabled = this.picto.TextureRef.IsDefined;
            // Clamps the level into the range of the style tag table, so out-of-range levels reuse
            // the first or last entry. Example: with 4 entries, level 7 uses index 3 and level -1
            // uses index 0.
            int styleTagLevel = UnityEngine.Mathf.Clamp(level, 0, Utils.GameUtils.Diplomacy.BadgeStyleTagsPerLevel.Length - 1);
            this.styleTagsListeners.SetTags(Utils.GameUtils.Diplomacy.BadgeStyleTagsPerLevel[styleTagLevel], false);
        }


        #region UIComponent implementation.

        protected override void Load()
        {
            base.Load();
            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();
            base.Unload();
        }

        #endregion UIComponent implementation.
    }
}
