/*
 * Shows an accessibility settings group plus a button that asks the owning screen to go back.
 * PostLoad runs as a coroutine. It waits for the setting items pool and then the group to finish
 * loading, and only then keeps the screen reference. PreUnload drops the reference before
 * unloading the group. Showing or hiding the panel passes the same instant flag on to the group.
 */
using System.Collections;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class FTUXAccessibilitySettingsPanel : UIShowable
    {
        public IEnumerator PostLoad(IFTUXScreen client)
        {
            // The pool's coroutine completes before the group's starts, and client is assigned
            // only after both.
            yield return this.settingItemsPool.PostLoad();
            yield return this.accessibilitySettingsGroup.PostLoad();
            this.client = client;
            yield break;
        }

        public void PreUnload()
        {
            this.client = null;
            this.accessibilitySettingsGroup.PreUnload();
        }

        protected override void Load()
        {
            // The button is loaded before the panel's own base load. Its click handler is attached
            // afterwards and detached in Unload before base.Unload.
            this.previousButton.LoadIfNecessary();
            base.Load();
            this.previousButton.LeftClick += this.PreviousButton_LeftClick;
        }

        protected override void Unload()
        {
            this.previousButton.LeftClick -= this.PreviousButton_LeftClick;
            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            this.accessibilitySettingsGroup.Show(instant);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);
            this.accessibilitySettingsGroup.Hide(instant);
        }

        private void PreviousButton_LeftClick(IUIButton source)
        {
            // Uses the screen reference stored at the end of PostLoad.
            this.client.RequestPrevious();
        }

        [SerializeField]
        private AccessibilitySettingsGroup accessibilitySettingsGroup;

        [SerializeField]
        private SettingItemsPool settingItemsPool;

        [SerializeField]
        private UIButton previousButton;

        private IFTUXScreen client;
    }
}
