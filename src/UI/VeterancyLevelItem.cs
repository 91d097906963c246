/*
 * Switches a highlighted style on a showable item. Highlight clears the additional style tags,
 * adds the Highlighted tag only when asked, and then applies the tags, passing instant to each
 * step. Load reloads the tag listeners after the base load, and Unload releases them before the
 * base unload.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.UI.Windows;
    using Cyrotor.Mercury.UI.Helpers;

    public class VeterancyLevelItem : UIShowable
    {
        // FIELDS -----------------------------------------------------------------
        [UnityEngine.SerializeField] private StyleAdditionalTagListeners styleTagsListeners;
        // PUBLIC METHODS ---------------------------------------------------------
        public void Highlight(bool highlight, bool instant = false)
        {
            styleTagsListeners.ClearTags(!highlight, instant);
            if (highlight)
            {
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false, instant);
            }
            styleTagsListeners.ApplyTags(instant);
        }
        protected override void Load()
        {
            base.Load();
            styleTagsListeners.Reload();
        }
        protected override void Unload()
        {
            styleTagsListeners.Unload();
            base.Unload();
        }
    }
}
