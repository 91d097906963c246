/*
 * Keeps pre-built setting rows (toggles, sliders, drop lists, buttons, captioned images and two
 * kinds of key binder) as hidden children of per-kind pool containers, so settings screens can
 * borrow rows instead of instantiating them each time. PostLoad fills the pools once and then
 * hides this component's own transform. A caller asks for a row with one of the GetOrCreate
 * methods, which moves a pooled row under the caller's parent or instantiates a new one from the
 * matching prefab. When finished, the caller hands the row back with ReleaseSettingItem, which
 * hides it and parents it back under its pool.
 */
using Cyrotor.Framework;
using Cyrotor.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace Cyrotor.Mercury.UI
{
    public class SettingItemsPool : UIComponent
    {
        /// <summary>
        /// Each prefab is paired with the pool of the same kind below. It is used both to pre-fill
        /// that pool and to instantiate a new row when the pool is empty.
        /// </summary>
        [SerializeField]
        private Transform settingTogglePrefab;

        [SerializeField]
        private Transform settingSliderPrefab;

        [SerializeField]
        private Transform settingDropListPrefab;

        [SerializeField]
        private Transform settingButtonPrefab;

        [SerializeField]
        private Transform settingCaptionedImagePrefab;

        [SerializeField]
        private Transform settingMouseKeyboardBinderPrefab;

        [SerializeField]
        private Transform settingGamepadBinderPrefab;

        /// <summary>
        /// Pool containers. Their children are the idle rows; GetOrCreateSettingItem takes from
        /// them and ReleaseSettingItem parents rows back into them.
        /// </summary>
        [SerializeField]
        private UITransform settingTogglesPool;

        [SerializeField]
        private UITransform settingSlidersPool;

        [SerializeField]
        private UITransform settingDropListsPool;

        [SerializeField]
        private UITransform settingButtonsPool;

        [SerializeField]
        private UITransform settingCaptionedImagePool;

        [SerializeField]
        private UITransform settingMouseKeyboardBinderPool;

        [SerializeField]
        private UITransform settingGamepadBinderPool;


        /// <summary>
        /// Each reserve step is yielded in turn, so a pool finishes before the next starts. The
        /// counts (for example 8 rows for each binder kind) only size the initial stock, because an
        /// empty pool still falls back to instantiation.
        /// </summary>
        public IEnumerator PostLoad()
        {
            yield return this.settingTogglesPool.DoReserveChildren(2, this.settingTogglePrefab, "Item");
            yield return this.settingSlidersPool.DoReserveChildren(5, this.settingSliderPrefab, "Item");
            yield return this.settingDropListsPool.DoReserveChildren(3, this.settingDropListPrefab, "Item");
            yield return this.settingMouseKeyboardBinderPool.DoReserveChildren(8, this.settingMouseKeyboardBinderPrefab, "Item");
            yield return this.settingGamepadBinderPool.DoReserveChildren(8, this.settingGamepadBinderPrefab, "Item");
            yield return this.settingButtonsPool.DoReserveChildren(2, this.settingButtonPrefab, "Item");
            // The captioned-image pool is optional here and is only pre-filled when it is
            // assigned.
            if (this.settingCaptionedImagePool != null)
                yield return this.settingCaptionedImagePool.DoReserveChildren(5, this.settingCaptionedImagePrefab, "Item");
            // Hides the whole pool container, so rows parked under it stay out of view until they
            // are moved elsewhere.
            this.UITransform.VisibleSelf = false;
        }

        /// <summary>
        /// The typed getters below differ only in the pool, prefab and component type they pass to
        /// GetOrCreateSettingItem.
        /// </summary>
        public SettingToggle GetOrCreateSettingToggle(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingToggle>(newParent, this.settingTogglesPool, this.settingTogglePrefab);
        }

        public SettingSlider GetOrCreateSettingSlider(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingSlider>(newParent, this.settingSlidersPool, this.settingSliderPrefab);
        }

        public SettingDropList GetOrCreateSettingDropList(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingDropList>(newParent, this.settingDropListsPool, this.settingDropListPrefab);
        }

        public SettingButton GetOrCreateSettingButton(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingButton>(newParent, this.settingButtonsPool, this.settingButtonPrefab);
        }

        public SettingCaptionedImage GetOrCreateSettingCaptionedImage(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingCaptionedImage>(newParent, this.settingCaptionedImagePool, this.settingCaptionedImagePrefab);
        }

        /// <summary>
        /// Fetches the SettingMouseKeyboardBinder component but returns it as the shared
        /// SettingKeyBinder base type.
        /// </summary>
        public SettingKeyBinder GetOrCreateSettingMouseKeyboardBinder(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingMouseKeyboardBinder>(newParent, this.settingMouseKeyboardBinderPool, this.settingMouseKeyboardBinderPrefab);
        }

        public SettingKeyBinder GetOrCreateSettingGamepadBinder(UITransform newParent)
        {
            return this.GetOrCreateSettingItem<SettingGamepadBinder>(newParent, this.settingGamepadBinderPool, this.settingGamepadBinderPrefab);
        }

        /// <summary>
        /// Choosing the pool by runtime type means a row always goes back to the pool it was taken
        /// from. A row of any type not listed keeps its current parent but is still hidden and made
        /// interactive again.
        /// </summary>
        public void ReleaseSettingItem(SettingItem settingItem)
        {
            settingItem.UITransform.VisibleSelf = false;
            if (settingItem is SettingToggle)
                settingItem.transform.parent = this.settingTogglesPool.transform;
            else if (settingItem is SettingSlider)
                settingItem.transform.parent = this.settingSlidersPool.transform;
            else if(settingItem is SettingDropList)
                settingItem.transform.parent = this.settingDropListsPool.transform;
            else if(settingItem is SettingButton)
                settingItem.transform.parent = this.settingButtonsPool.transform;
            else if (settingItem is SettingCaptionedImage)
                settingItem.transform.parent = this.settingCaptionedImagePool.transform;
            else if (settingItem is SettingMouseKeyboardBinder)
                settingItem.transform.parent = this.settingMouseKeyboardBinderPool.transform;
            else if (settingItem is SettingGamepadBinder)
                settingItem.transform.parent = this.settingGamepadBinderPool.transform;
            //"Reset" visual states (e.g. greyed out option buttons + banner)
            settingItem.UITransform.InteractiveSelf = true;
        }

        /// <summary>
        /// Reuses the most recently added child of the pool when there is one, and otherwise
        /// instantiates the prefab directly under newParent. In both cases the row is forced
        /// visible and interactive before it is returned, because released rows are hidden.
        /// </summary>
        private T GetOrCreateSettingItem<T>(UITransform newParent, UITransform pool, Transform prefab)
        {
            UITransform settingItemCarrier;
            if (pool.Children.Count > 0)
            {
                // Takes the last child, for example index 2 when the pool holds 3. Reparenting it
                // to newParent is what takes it out of the pool container.
                settingItemCarrier = pool.Children.Data[pool.Children.Count - 1];
                settingItemCarrier.transform.parent = newParent.transform;
            }
            else
            {
                settingItemCarrier = newParent.InstantiateChild(prefab);
            }

            settingItemCarrier.InteractiveSelf = true;
            settingItemCarrier.VisibleSelf = true;
            // Unity's GetComponent returns null if the carrier has no component of type T, for
            // example when a prefab is mismatched with its getter.
            return settingItemCarrier.GetComponent<T>();
        }
    }
}
