/*
 * Shows one search result row: the entry text with every match wrapped in color tags, the unlock
 * category's picture when a mapper exists, a tooltip naming the owning technology for unlock
 * entries, and a selected style. Clicking raises Click with the definition name last shown.
 */
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using System.Text;
using UnityEngine;

using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
    public class TechnologyScreen_SearchResultItem : UIComponent
    {
        [SerializeField]
        private UILabel label;

        [SerializeField]
        private UIImage image;

        [SerializeField]
        private UIButton button;

        [SerializeField]
        private UITooltip tooltip;

        [SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;

        private StaticString lastTechnologyDefinitionName = StaticString.Empty;

        public event Action<StaticString> Click;

        /// <summary>
        /// Returns Empty while the row is hidden, so a hidden row reports no technology.
        /// </summary>
        public StaticString TechnologyDefinitionName
        {
            get
            {
                if (!this.UITransform.VisibleSelf)
                    return StaticString.Empty;

                return this.lastTechnologyDefinitionName;
            }
        }

        /// <summary>
        /// Tags go in from the last match to the first so earlier positions stay valid, and within
        /// a match the end tag goes in before the begin tag. Example: "Steam Engine" with a match
        /// at 6 and a search length of 3 gets the end tag at 9, then the begin tag at 6.
        /// </summary>
        public void Refresh(ref TechnologyScreen_Search.Entry entry, ref TechnologyScreen_SearchResults.Result result, int searchLength)
        {
            StringBuilder sb = Utils.GameUtils.StringBuilder;
            sb.Clear();
            sb.Append(entry.Text);

            for (int i = result.SearchOccurencesLength - 1; i >= 0; i--)
            {
                int searchOccurenceIndex = result.SearchOccurenceIndices[i];

                sb.Insert(searchOccurenceIndex + searchLength, TextUtils.ColorFormattingEndTag);
                sb.Insert(searchOccurenceIndex, TextUtils.ColorFormattingBeginTag(Color.white));
            }

            this.label.Text = sb.ToString();

            UIMapper unlockCategoryMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(entry.UnlockCategory);

            if (unlockCategoryMapper != null)
            {
                this.image.Texture = unlockCategoryMapper.GetImage(DataUtils.ImageSize.Picto);
                this.image.Color = unlockCategoryMapper.Color;
            }

            // The picture is hidden when the category has no mapper.
            this.image.UITransform.VisibleSelf = unlockCategoryMapper != null;
            // Title entries, whose category is None, get an empty tooltip.
            this.tooltip.Message = entry.UnlockCategory != UnlockCategory.None ? Utils.DataUtils.GetLocalizedTitle(entry.TechnologyDefinitionName) : string.Empty;
            this.lastTechnologyDefinitionName = entry.TechnologyDefinitionName;
        }

        /// <summary>
        /// Rebuilds the style tags from scratch, adds Selected only when value is true, then
        /// applies them.
        /// </summary>
        public void SetSelected(bool value)
        {
            this.styleTagsListeners.ClearTags(false, false);

            if (value)
                this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Selected, false, false);

            this.styleTagsListeners.ApplyTags(false);
        }

        /// <summary>
        /// The button is loaded before base.Load and before the click handler is attached.
        /// </summary>
        protected override void Load()
        {
            this.button.LoadIfNecessary();

            base.Load();

            this.button.LeftClick += this.Button_LeftClick;
            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();
            this.button.LeftClick -= this.Button_LeftClick;

            base.Unload();
        }

        private void Button_LeftClick(IUIButton source)
        {
            this.Click?.Invoke(this.lastTechnologyDefinitionName);
        }
    }
}
