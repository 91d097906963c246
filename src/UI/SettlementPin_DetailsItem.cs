/*
 * Showable detail cell of a settlement pin. Refresh writes a formatted value into the label when
 * one is assigned, and SetInactiveTag switches the style tags between the inactive tag and none.
 * The style tag listeners are reloaded on Load, and again on editor validation once loaded; they
 * are unloaded before base.Unload.
 */
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SettlementPin_DetailsItem : UIShowable
    {
        #region Fields
        [SerializeField]
        [Tooltip("Optional")]
        private Cyrotor.UI.Renderers.UILabel label = null;

        [SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;
        #endregion

        #region Methods
        /// <summary>
        /// Tags are cleared first, so passing false removes the inactive look; the instant flag is
        /// passed to every call.
        /// </summary>
        public void SetInactiveTag(bool inactive, bool instant = false)
        {
            this.styleTagsListeners.ClearTags(instant: instant);

            if (inactive)
                this.styleTagsListeners.AddTag(Helpers.StyleAdditionalTagsIdentifiers.Inactive, instant: instant);

            this.styleTagsListeners.ApplyTags(instant: instant);
        }

        public void Refresh(string formattedValue)
        {
            // The label is optional, so without one the value is not displayed anywhere.
            if (this.label != null)
            {
                this.label.Text = formattedValue;
            }
        }
        #endregion

        #region Callbacks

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

        protected override void OnValidate()
        {
            base.OnValidate();

            // Validation before Load skips the reload, because the listeners are first reloaded in
            // Load.
            if (!this.Loaded)
                return;

            this.styleTagsListeners.Reload();
        }
        #endregion
    }
}
