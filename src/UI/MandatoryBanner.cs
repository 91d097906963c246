using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Banner window for active mandatories: the first active one goes to the centre item, the next
    /// ones to peripheral items laid out on an ellipse arc, and the rest to the extras pane. Any
    /// controller notification only marks the window dirty, so the layout is rebuilt in Refresh.
    /// </summary>
    public class MandatoryBanner : Cyrotor.Mercury.UI.Windows.GameWindow, IMandatoriesListener
    {
        /// <summary>
        /// Center (normal) mandatory item.
        /// </summary>
        [SerializeField]
        private MandatoryBanner_Item centerItem;

        /// <summary>
        /// Peripheral sample (for pooling).
        /// </summary>
        [SerializeField]
        private MandatoryBanner_Item peripheralItemSample;

        /// <summary>
        /// Peripheral items parent.
        /// </summary>
        [SerializeField]
        private UITransform peripheralItemsGroup;

        /// <summary>
        /// Pool of peripheral items.
        /// </summary>
        private Pool<MandatoryBanner_Item> peripheralItemsPool;

        /// <summary>
        /// List of currently displayed peripheral items.
        /// </summary>
        private List<MandatoryBanner_Item> currentPeripheralItems = new List<MandatoryBanner_Item>();

        /// <summary>
        /// Maximum number of peripheral items.
        /// If more mandatory items are active, we keep up to `maxNumberOfPeripheralItems` - 1.
        /// </summary>
        [SerializeField]
        private int maxNumberOfPeripheralItems = 4;

        /// <summary>
        /// Peripheral items angular positions.
        /// </summary>
        private float[] currentPeripheralItemsAngularPositions;

        /// <summary>
        /// Peripheral items angular target positions.
        /// </summary>
        private float[] currentPeripheralItemsTargetAngularPositions;

        /// <summary>
        /// Extra items group.
        /// </summary>
        [SerializeField]
        private Cyrotor.UI.Windows.UIShowable extraGroup;

        /// <summary>
        /// Extra group angular position.
        /// </summary>
        private float extraGroupAngularPosition;

        /// <summary>
        /// Extra group target angular position.
        /// </summary>
        private float extraGroupTargetAngularPosition;

        /// <summary>
        /// [Child] Center of peripheral items ellipse.
        /// </summary>
        [Tooltip("In degrees. 0 to leftward. Trigonometric orientation.")]
        [SerializeField]
        private float peripheralsMedianAngle = 130.0f;

        /// <summary>
        /// [Child] Angular distance between an item and its direct neighbor.
        /// </summary>
        [Tooltip("In degrees.")]
        [SerializeField]
        private float peripheralsAngularSpacing = 15.0f;

        /// <summary>
        /// [Child] Speed to reach target angles, when it changes.
        /// </summary>
        [Tooltip("In degrees per second.")]
        [SerializeField]
        private float peripheralAngularSpeed = 115.0f;

        /// <summary>
        /// [Child] Extra items.
        /// </summary>
        [SerializeField]
        private MandatoryBanner_Extras extras;

        /// <summary>
        /// [Child] Extras count big displayed label.
        /// </summary>
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel extrasCountLabel;

        /// <summary>
        /// [Child] Toggle opening the extras pane.
        /// </summary>
        [SerializeField]
        private Cyrotor.UI.Interactables.UIToggle openExtrasToggle;

        /// <summary>
        /// Flag set as true when peripheral items needs an update in positions.
        /// </summary>
        private bool dirtyPeripheralsPosition;

        /// <inheritdoc/>
        public override void OnPresentationShuttingDown()
        {
            base.OnPresentationShuttingDown();

            // Clearing on shutdown leaves every item unbound and returned to its pool, so the next
            // show rebuilds from scratch.
            Clear();
        }

        #region IMandatoriesListener

        void IMandatoriesListener.Refresh(System.Collections.ObjectModel.ReadOnlyCollection<Mandatory> allMandatories)
        {
            // Both listener calls only mark the window dirty; the controller is read again in
            // Refresh instead of using the collection passed here.
            Dirtyfy();
        }

        void IMandatoriesListener.Clear()
        {
            Dirtyfy();
        }

        #endregion

        /// <summary>
        /// Activate the mandatory bound to the center item.
        /// </summary>
        public void ActivateCenterMandatory()
        {
            this.centerItem.Activate();
        }
        
        /// <inheritdoc/>
        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            // The extras pane clones its own item sample from the peripheral sample, so this runs
            // after base.PostLoad has loaded the peripheral sample.
            this.extras.PostLoad(this.peripheralItemSample);
        }

        /// <inheritdoc/>
        protected override void PreUnload()
        {
            // The extras pool is unloaded before the base window unloads its children, mirroring
            // the PostLoad order.
            this.extras.PreUnload();

            base.PreUnload();
        }

        /// <inheritdoc/>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // Every show starts with the extras pane closed, whatever the toggle state was before
            // hiding.
            this.openExtrasToggle.State = false;
            this.extras.Hide(true);
        }

        /// <inheritdoc/>
        protected override void Refresh()
        {
            base.Refresh();

            IMandatoriesController mandatoriesController = WindowsUtils.MandatoriesController;
            // With zero active mandatories everything is cleared, and the index walk below is
            // never reached.
            int numberOfActiveMandatories = mandatoriesController.ComputeNumberOfActiveMandatories();

            if (numberOfActiveMandatories == 0)
            {
                Clear();
                return;
            }

            // One active mandatory goes to the centre, so the peripherals get the remainder. Once
            // that exceeds the maximum, one slot is given up for the extras group so the arc still
            // holds at most the maximum number of entries. Example: max 4 and 7 active gives 6
            // expected, capped to 3 peripherals plus the extras group with 3 entries.
            int expectedNumberOfPeripheralItems = numberOfActiveMandatories - 1;

            if (expectedNumberOfPeripheralItems > this.maxNumberOfPeripheralItems)
            {
                expectedNumberOfPeripheralItems = this.maxNumberOfPeripheralItems - 1;
            }

            System.Collections.ObjectModel.ReadOnlyCollection<Mandatory> allMandatories = mandatoriesController.AllMandatories;
            int mandatoryIndex = 0;

            // The three refreshes share mandatoryIndex and must run in this order. Each one
            // resumes where the previous stopped, so each active mandatory lands in exactly one
            // place.
            RefreshCenterItem(allMandatories, ref mandatoryIndex);
            RefreshPeripheralItems(allMandatories, expectedNumberOfPeripheralItems, ref mandatoryIndex);
            RefreshExtras(allMandatories, ref mandatoryIndex);
            // Positions snap only while the window is not fully visible; otherwise SpecificUpdate
            // animates them toward their targets.
            RefreshPeripheralsPosition(Visibility != VisibilityState.Visible);
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            if (!this.dirtyPeripheralsPosition)
            {
                return;
            }

            bool dirty = false;
            // The speed is set in degrees per second but the angles are stored in radians, hence
            // the conversion. Each angle moves at most this step per frame and is clamped so it
            // never overshoots its target.
            float diffAngle = this.peripheralAngularSpeed * Mathf.Deg2Rad * Time.deltaTime;

            for (int itemCount = this.currentPeripheralItems.Count, mandatoryIndex = 0;
                mandatoryIndex < itemCount;
                mandatoryIndex++)
            {
                float angle = this.currentPeripheralItemsAngularPositions[mandatoryIndex];
                float targetAngle = this.currentPeripheralItemsTargetAngularPositions[mandatoryIndex];

                angle = (targetAngle > angle)
                    ? Mathf.Min(targetAngle, angle + diffAngle)
                    : Mathf.Max(targetAngle, angle - diffAngle);
                dirty |= !Mathf.Approximately(targetAngle, angle);
                this.currentPeripheralItemsAngularPositions[mandatoryIndex] = angle;
            }

            this.extraGroupAngularPosition = (this.extraGroupTargetAngularPosition > this.extraGroupAngularPosition)
                ? Mathf.Min(this.extraGroupTargetAngularPosition, this.extraGroupAngularPosition + diffAngle)
                : Mathf.Max(this.extraGroupTargetAngularPosition, this.extraGroupAngularPosition - diffAngle);
            dirty |= !Mathf.Approximately(this.extraGroupTargetAngularPosition, this.extraGroupAngularPosition);

            ApplyAngularPositions();

            // Animation stops once every angle, including the extras group, has reached its
            // target.
            this.dirtyPeripheralsPosition = dirty;
        }

        /// <inheritdoc/>
        protected override void Load()
        {
            // Children are loaded before base.Load, and the pool is loaded after it, since the
            // pool clones the already loaded sample under the loaded group.
            this.openExtrasToggle.LoadIfNecessary();
            this.peripheralItemsGroup.LoadIfNecessary();
            this.peripheralItemSample.LoadIfNecessary();

            base.Load();

            this.peripheralItemsPool.Load(this.peripheralItemsGroup, this.peripheralItemSample);

            this.openExtrasToggle.Switch += OpenExtrasToggle_Switch;
        }
        
        /// <inheritdoc/>
        protected override void Unload()
        {
            this.openExtrasToggle.Switch -= OpenExtrasToggle_Switch;

            this.peripheralItemsPool.Unload();

            base.Unload();
        }

        /// <inheritdoc/>
        protected override void OnValidate()
        {
            base.OnValidate();

            // Only for editor validation.
            this.Clear();
        }

        private string DumpMandatories()
        {
            Utils.GameUtils.StringBuilder.Clear();
            Utils.GameUtils.StringBuilder.Append("[HGQC-8827] MandatoryBanner.Refresh");
            Utils.GameUtils.StringBuilder.AppendLine();
            Utils.GameUtils.StringBuilder.Append("    - Center " + this.centerItem.MandatoryType.Name);

            for (int i = 0, count = currentPeripheralItems.Count; i < count; i++)
            {
                Utils.GameUtils.StringBuilder.AppendLine();
                Utils.GameUtils.StringBuilder.Append($"    - Peripheral {i}: {currentPeripheralItems[i].MandatoryType.Name}");
            }

            for (int i = 0, count = this.extras.NumberOfItems; i < count; i++)
            {
                Utils.GameUtils.StringBuilder.AppendLine();
                Utils.GameUtils.StringBuilder.Append($"    - Extra {i}: {this.extras.GetCurrentItemAt(i).MandatoryType.Name}");
            }

            return Utils.GameUtils.StringBuilder.ToString();
        }

        /// <summary>
        /// Hide current items, unbind them.
        /// </summary>
        private void Clear()
        {
            // Clear center item
            this.centerItem.Unbind();
            this.centerItem.Hide(false);

            // Clear peripheral items
            ReleasePeripheralItems(0);

            // Clear extras
            this.extras.Hide(true);
            this.extras.Clear();
            this.extraGroup.Hide(false);
        }

        /// <summary>
        /// Get first (center) mandatory, then, if necessary, update view according to this mandatory.
        /// </summary>
        private void RefreshCenterItem(System.Collections.ObjectModel.ReadOnlyCollection<Mandatory> allMandatories, ref int index)
        {
            // Inactive mandatories are skipped. The centre item is rebound only when the type
            // changes, so the bind sound and tags are not replayed for the same mandatory.
            for (int count = allMandatories.Count; index < count; index++)
            {
                Mandatory mandatory = allMandatories[index];

                if (mandatory.IsActive)
                {
                    if (this.centerItem.MandatoryType == mandatory.GetType())
                    {
                        this.centerItem.Refresh(mandatory);
                    }
                    else
                    {
                        this.centerItem.Hide(true);
                        this.centerItem.Unbind();

                        this.centerItem.Bind(mandatory);
                        this.centerItem.Refresh(mandatory);

                        this.centerItem.Show(false);
                    }

                    break;
                }
            }

            // Moves past the mandatory taken for the centre. When none is active, index is already
            // past the end and stays out of range.
            index++;
        }

        /// <summary>
        /// After the center item update, take all next active mandatories and refresh/sort peripheral items.
        /// </summary>
        private void RefreshPeripheralItems(System.Collections.ObjectModel.ReadOnlyCollection<Mandatory> allMandatories, int expectedNumberOfItems, ref int index)
        {
            int currentNumberOfPeripheralItems = 0;

            if (expectedNumberOfItems > 0)
            {
                // 1. Update/sort peripheral items.

                for (int count = allMandatories.Count; index < count; index++)
                {
                    Mandatory mandatory = allMandatories[index];

                    if (mandatory.IsActive)
                    {
                        MandatoryBanner_Item item = null;
                        // The search starts at the number of items already placed, so slots
                        // claimed this pass are never matched again. A reused item leaves a null
                        // hole, and Insert shifts the older entries right. Anything left after the
                        // placed count is stale and gets released below.
                        int currentItemIndex = IndexOfPeripheralItem(mandatory, currentNumberOfPeripheralItems);
                        
                        if (currentItemIndex >= 0)
                        {
                            item = currentPeripheralItems[currentItemIndex];
                            this.currentPeripheralItems[currentItemIndex] = null;
                        }
                        else
                        {
                            item = this.peripheralItemsPool.GetOrCreateItem(false);
                            item.Bind(mandatory);
                            item.Show(false);
                        }

                        item.Refresh(mandatory);

                        this.currentPeripheralItems.Insert(currentNumberOfPeripheralItems++, item);

                        // Stops at the expected count, so later active mandatories stay for the
                        // extras pane.
                        if (currentNumberOfPeripheralItems >= expectedNumberOfItems)
                        {
                            break;
                        }
                    }
                }
            }

            ReleasePeripheralItems(currentNumberOfPeripheralItems);

            // Sorting uses the items' bound priority in ascending order. Angles are indexed by
            // this sorted order.
            this.currentPeripheralItems.Sort();
            // The peripheral loop breaks without moving past the last taken mandatory, so this
            // increment skips it. When the loop ran to the end, or was skipped because no
            // peripherals were expected, the increment passes one more mandatory before the extras
            // read on.
            index++;
        }

        /// <summary>
        /// Adjust angular positions of peripheral items and (optionally) disable 'update' of view (to be able to animate the change later).
        /// </summary>
        private void RefreshPeripheralsPosition(bool instant = false)
        {
            int peripheralItemCount = this.currentPeripheralItems.Count;
            bool hasExtraItems = this.extraGroup.Shown;
            // The extras group takes one slot on the arc, after the last peripheral.
            int itemCount = peripheralItemCount + (hasExtraItems ? 1 : 0);

            // Angles
            float angularSpacing = this.peripheralsAngularSpacing * Mathf.Deg2Rad;
            float angle = this.peripheralsMedianAngle * Mathf.Deg2Rad;

            // Computing angular positions (update of the arrays and apply angles to items as their targetAngles)
            float deltaAngle = (itemCount - 1) * angularSpacing;
            // The arc is centred on the median angle, and items walk downward in angle from its
            // upper end. Example: median 130°, spacing 15° and 3 slots give 145°, 130° and 115°.
            float startAngle = angle + (deltaAngle * 0.5f);

            // The arrays only grow; extra trailing entries are ignored because every loop bounds
            // itself by the item count.
            if (this.currentPeripheralItemsAngularPositions == null || this.currentPeripheralItemsAngularPositions.Length < peripheralItemCount)
            {
                Array.Resize(ref this.currentPeripheralItemsAngularPositions, peripheralItemCount);
                Array.Resize(ref this.currentPeripheralItemsTargetAngularPositions, peripheralItemCount);
            }

            for (int i = 0; i < peripheralItemCount; i++)
            {
                this.currentPeripheralItemsTargetAngularPositions[i] = startAngle;

                // Only items that are fully visible jump straight to their target.
                if (this.currentPeripheralItems[i].Visibility == VisibilityState.Visible)
                {
                    this.currentPeripheralItemsAngularPositions[i] = startAngle;
                }

                startAngle -= angularSpacing;
            }

            if (hasExtraItems)
            {
                this.extraGroupTargetAngularPosition = startAngle;

                if (this.extraGroup.Visibility == VisibilityState.Visible)
                {
                    this.extraGroupAngularPosition = this.extraGroupTargetAngularPosition;
                }
            }

            // Enabling/disabling fluidic animation.
            if (instant)
            {
                Array.Copy(this.currentPeripheralItemsTargetAngularPositions, this.currentPeripheralItemsAngularPositions, peripheralItemCount);
                this.extraGroupAngularPosition = this.extraGroupTargetAngularPosition;
                ApplyAngularPositions();
            }

            // When nothing snapped, SpecificUpdate animates the current angles toward the new
            // targets.
            this.dirtyPeripheralsPosition = !instant;
        }

        /// <summary>
        /// Apply angular positions of peripheral items.
        /// </summary>
        private void ApplyAngularPositions()
        {
            Vector2 ellipseWidthHeight = this.peripheralItemsGroup.WidthHeight;

            for (int itemCount = this.currentPeripheralItems.Count, i = 0; i < itemCount; i++)
            {
                this.currentPeripheralItems[i].UITransform.Position2D = ComputePosition(this.currentPeripheralItemsAngularPositions[i], ellipseWidthHeight);
            }

            if (this.extraGroup.Shown)
            {
                this.extraGroup.UITransform.Position2D = ComputePosition(this.extraGroupAngularPosition, ellipseWidthHeight);
            }
        }

        /// <summary>
        /// Polar -> Cartesian conversion on the ellipse.
        /// </summary>
        private Vector2 ComputePosition(float angleInRad, Vector2 ellipseWidthHeight)
        {
            // The unit circle is halved and shifted into the 0..1 range, then scaled by the group size. So 0
            // rad lands at full width and mid height, and the whole ellipse fills the group's
            // rectangle.
            return (new Vector2(Mathf.Cos(angleInRad), Mathf.Sin(angleInRad)) * 0.5f + Vector2.one * 0.5f) * ellipseWidthHeight;
        }

        /// <summary>
        /// Get the index by type, starting from startingIndex.
        /// </summary>
        private int IndexOfPeripheralItem(Mandatory mandatory, int startingIndex)
        {
            Type type = mandatory.GetType();

            // Null slots are holes left by items already reused during the current refresh.
            for (int itemCount = this.currentPeripheralItems.Count, i = startingIndex; i < itemCount; i++)
            {
                MandatoryBanner_Item item = this.currentPeripheralItems[i];

                if (item != null && item.MandatoryType == type)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Hide and unbind mandatories starting from `startingIndex`.
        /// </summary>
        private void ReleasePeripheralItems(int startingIndex)
        {
            int itemCount = this.currentPeripheralItems.Count;

            for (int i = startingIndex; i < itemCount; i++)
            {
                MandatoryBanner_Item item = this.currentPeripheralItems[i];

                if (item != null)
                {
                    // Entries reused this pass are null and are skipped, so only items that were
                    // not reused go back to the pool.
                    item.Hide(false);
                    item.Unbind();
                    this.peripheralItemsPool.ReleaseItem(item);
                }
            }

            // Truncates the list to startingIndex, dropping the null holes along with the released
            // items.
            this.currentPeripheralItems.RemoveRange(startingIndex, itemCount - startingIndex);
        }

        /// <summary>
        /// Refresh extras pane, take next mandatories.
        /// </summary>
        private void RefreshExtras(System.Collections.ObjectModel.ReadOnlyCollection<Mandatory> allMandatories, ref int index)
        {
            this.extras.Refresh(allMandatories, ref index);

            bool hasExtras = this.extras.NumberOfItems > 0;

            if (!hasExtras)
            {
                this.extras.Hide(false);
                this.openExtrasToggle.State = false;
            }

            this.extrasCountLabel.Text = Utils.FormatUtils.FormatAmount(this.extras.NumberOfItems, true);

            // When the pane empties, the toggle is turned off as well, so opening it later does
            // not show an empty pane.
            this.extraGroup.UpdateVisibility(hasExtras, false);
        }

        #region Controls

        private void OpenExtrasToggle_Switch(Cyrotor.UI.Interactables.IUIToggle source, bool state)
        {
            this.extras.UpdateVisibility(state, false);
        }

        #endregion
    }
}
