/*
 * Displays one religion tenet as a pooled list entry that switches between a collapsed header and
 * an expanded view showing the tenet's effects. The static Refresh walks a religion's tenet chain
 * from the current tenet back through PreviousTenetIndex. It reuses items already bound to a tenet
 * index, binds new ones from the pool and releases the rest, so the list ends ordered oldest tenet
 * first. Bind fills titles, colors, effects text and tooltip, then snaps the item to its previous
 * open or closed state. A height animator drives expansion, and its progress and events update
 * State and the visibility of each group.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.UI
{
    public class ReligionTenetItem : UIComponent
    {
        /// <summary>
        /// Expanding and Collapsing last only while the animator plays; its in-progress change
        /// turns them into Expanded or Collapsed. Invalid is the default value, and it lets
        /// SetExpand pass all of its early-return checks.
        /// </summary>
        public enum States
        {
            Invalid,
            Expanded,
            Collapsed,
            Expanding,
            Collapsing
        }

        /// <summary>
        /// Event names raised by the expand animator along its timeline; each one toggles the
        /// visibility of one group.
        /// </summary>
        private static class AnimatorEventTrigger
        {
            public static readonly StaticString CollapsedGroup = new StaticString("CollapsedGroup");
            public static readonly StaticString ExpandedGroup = new StaticString("ExpandedGroup");
        }

        /// <summary>
        /// Tooltip payload that adds the tenet definition to the title and description; one
        /// instance is refilled on every Bind.
        /// </summary>
        private class TooltipTarget : TitleAndDescription, ITenetDefinitionProvider
        {
            public TenetDefinition TenetDefinition { get; set; }
        }

        [SerializeField]
        private UIAbstractImage[] backgroundGradients;
        
        [SerializeField]
        private UITooltip tooltip;

        [SerializeField]
        [FormerlySerializedAs("collapseAnimator")]
        private UIAnimatorComponent expandAnimator;

        [Header("Collapsed")]
        [SerializeField]
        private UITransform collapsedTransform;

        [SerializeField]
        private UILabel collapsedTitle;

        [SerializeField]
        private UIImage picto;

        [Header("Expanded")]
        [SerializeField]
        private UITransform expandedTransform;

        [SerializeField]
        private UITable1D expandedTable;

        [SerializeField]
        private UILabel expandedTitle;

        [SerializeField]
        private UILabel effectsLabel;

        [NonSerialized]
        private TooltipTarget tooltipTarget = new TooltipTarget();

        /// <summary>
        /// -1 marks an item that is not bound to any tenet, and Unbind sets it back to that value.
        /// </summary>
        public int TenetIndex { get; private set; } = -1;

        public States State { get; private set; }

        public UITooltip Tooltip => tooltip;

        /// <summary>
        /// Rebuilds items so it holds one entry per defined tenet in the chain, oldest first. Each
        /// tenet's item is inserted at index 0, which pushes old entries right, and a reused item's
        /// old slot is set to null so it is not released later. Example: items [A(2), B(5)] and
        /// chain 5 → 2. Tenet 5 nulls B's slot, giving [B, A, null]. Tenet 2 nulls A's slot, giving
        /// [A, B, null, null]. The two trailing nulls are then removed. Reused items keep their
        /// current binding and are not rebound.
        /// </summary>
        public static void Refresh(ref ReligionInfo religionInfo, ref Pool<ReligionTenetItem> pool, List<ReligionTenetItem> items, Action<ReligionTenetItem> onBind = null, Action<ReligionTenetItem> onUnbind = null, bool skipSorting = false)
        {
            ref readonly var tenets = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;

            var itemsCount = 0;

            var tenetIndex = religionInfo.CurrentTenetIndex;
            // The chain is linked backwards from the current tenet and ends at -1. An empty
            // religion leaves itemsCount at 0, so every old item is released below.
            while (tenetIndex != -1)
            {
                ref var tenetInfo = ref tenets.Data[tenetIndex];

                TenetDefinition tenetDefinition = null;
                // Undefined tenets get no item, so an item previously bound to one ends up past
                // itemsCount and is released below.
                if (!Utils.GameUtils.Religion.TryGetTenetDefinition(tenetInfo.TenetDefinitionName, out tenetDefinition))
                {
                    // tenet not defined
                    Diagnostics.LogWarning("TenetDefinition '{0}' does not exist.", tenetInfo.TenetDefinitionName);

                    // The index must advance before continue, otherwise the loop would revisit the
                    // same tenet forever.
                    tenetIndex = tenetInfo.PreviousTenetIndex;
                    continue;
                }

                ReligionTenetItem item = null;
                // IndexOf skips null slots, which hides the items already claimed earlier in this
                // pass.
                var itemIndex = IndexOf(tenetIndex, items, itemsCount);
                if (itemIndex == -1)
                {
                    // new tenet
                    item = pool.GetOrCreateItem();
                    item.Bind(ref tenetInfo, tenetIndex, tenetDefinition);
                    onBind?.Invoke(item);
                }
                else
                {
                    // update tenet
                    item = items[itemIndex];
                    items[itemIndex] = null;
                }

                items.Insert(0, item);
                itemsCount++;

                tenetIndex = tenetInfo.PreviousTenetIndex;
            }

            // Sets each item's sibling index to its list position so the scene order matches the
            // oldest-first list order; with skipSorting the transforms keep their previous order.
            if (!skipSorting)
            {
                // re-sort all items in order to respect hierarchy
                for (int i = 0; i < itemsCount; i++)
                {
                    items[i].transform.SetSiblingIndex(i);
                }
            }

            // Everything from itemsCount onward comes from the previous list. Null slots were
            // reused above. Non-null ones belong to tenets no longer in the chain, so they are
            // unbound and pooled before the tail is cut off.
            int oldItemsCount = items.Count;
            for (int i = itemsCount; i < oldItemsCount; i++)
            {
                var obsoleteItem = items[i];
                if (obsoleteItem == null)
                {
                    continue;
                }

                onUnbind?.Invoke(obsoleteItem);
                obsoleteItem.Unbind();
                pool.ReleaseItem(obsoleteItem);
            }
            items.RemoveRange(itemsCount, oldItemsCount - itemsCount);
        }

        /// <summary>
        /// There is no null check, so every entry must be an item, which holds for a list Refresh
        /// has finished with.
        /// </summary>
        public static void Clear(ref Pool<ReligionTenetItem> pool, List<ReligionTenetItem> items)
        {
            int itemsCount = items.Count;
            for (int i = 0; i < itemsCount; i++)
            {
                items[i].Unbind();
                pool.ReleaseItem(items[i]);
            }
            items.Clear();
        }

        /// <summary>
        /// Linear search over the whole list that returns the first non-null item bound to
        /// tenetIndex, or -1 when there is none.
        /// </summary>
        private static int IndexOf(int tenetIndex, List<ReligionTenetItem> currentItems, int startIndex = 0)
        {
            int currentItemCount = currentItems.Count;
            for (int i = 0; i < currentItemCount; i++)
            {
                if (currentItems[i] == null)
                {
                    continue;
                }

                if (currentItems[i].TenetIndex != tenetIndex)
                {
                    continue;
                }

                return i;
            }

            return -1;
        }

        /// <summary>
        /// Binds the item to one tenet. A missing UI mapper gives a fallback markup title that
        /// contains the definition name. The texture then falls back to UITexture.None.
        /// </summary>
        public void Bind(ref TenetInfo tenetInfo, int tenetIndex, TenetDefinition tenetDefinition)
        {
            TenetIndex = tenetIndex;

            var tenetUIMapper = Utils.DataUtils.GetUIMapper<ReligionTenetUIMapper>(tenetInfo.TenetDefinitionName);
            var name = (tenetUIMapper != null) ? Utils.TextUtils.Localize(tenetUIMapper.Title) : string.Format("<c=FF00FF>{0}</c> (Missing UIMapper)", tenetInfo.TenetDefinitionName);

            collapsedTitle.Text = name;
            expandedTitle.Text = name;

            // A missing mapper yields Color.clear, which is treated like an explicit clear color
            // and replaced by white so the picto and gradients are not drawn fully transparent.
            var color = tenetUIMapper?.Color?? Color.clear;
            if (color == Color.clear)
            {
                color = Color.white;
            } 
            
            picto.Texture = tenetUIMapper?.GetImage() ?? UITexture.None;
            picto.Color = color;

            // A null gradient array counts as empty, and null entries in it are skipped.
            int backgroundGradientCount = backgroundGradients?.Length ?? 0;
            for (int i = 0; i < backgroundGradientCount; i++)
            {
                if (backgroundGradients[i] != null)
                {
                    backgroundGradients[i].Color = color;
                }
            }

            var effects = TenetDefinitionExtension.TranslateEffects(tenetDefinition);
            effectsLabel.Text = effects;

            tooltip.Message = effects;
            // The effects and title text just changed, so the expanded height is recomputed; this
            // does nothing before Load.
            SetupHeightAnimator();

            // Forcing State to Invalid defeats SetExpand's early returns, so the item is always
            // snapped instantly. An item that was expanded or mid-expansion ends fully expanded,
            // and any other ends collapsed.
            var previousState = State;
            this.State = States.Invalid;
            SetExpand((previousState == States.Expanding || previousState == States.Expanded), true);

            tooltipTarget.Title = name;
            tooltipTarget.Description = Utils.GameUtils.Religion.GetTenetDescription(ref tenetInfo);
            tooltipTarget.DebugInfo = tenetInfo.TenetDefinitionName.ToString();
            tooltipTarget.TenetDefinition = tenetDefinition;
            tooltip.Bind(TooltipUtils.Tenet, tooltipTarget, this);

            UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// State and texts are left untouched, so the next Bind still sees the previous State and
        /// restores the same open or closed look.
        /// </summary>
        public void Unbind()
        {
            UITransform.VisibleSelf = false;
            tooltip.Unbind(true);

            TenetIndex = -1;
        }

        /// <summary>
        /// Without instant, a request already underway is ignored. With instant, the groups are
        /// set, the animator is paused if running, it jumps to ratio 1 or 0, and State is final at
        /// once. Otherwise the direction is set first: a running animation simply reverses from its
        /// current point, while an idle one is reset to its start ratio and played. State then
        /// stays Expanding or Collapsing until the animator stops.
        /// </summary>
        public void SetExpand(bool expand, bool instant)
        {
            if (expand)
            {
                // Expand
                if (this.State == States.Expanded)
                    return;
                if (this.State == States.Expanding && !instant)
                    return;
            }
            else
            {
                // Collapse
                if (this.State == States.Collapsed)
                    return;
                if (this.State == States.Collapsing && !instant)
                    return;
            }

            if (instant)
            {
                ResetGroupsVisibility(expand);

                if (expandAnimator.InProgress)
                {
                    expandAnimator.Pause();
                }
                expandAnimator.ResetAtRatio(expand ? 1 : 0);
                this.State = expand ? States.Expanded : States.Collapsed;
           
                return;
            }
          
            expandAnimator.IsReversed = !expand;
            if (!expandAnimator.InProgress)
            {
                ResetGroupsVisibility(expand);

                expandAnimator.ResetAtRatio(expand ? 0 : 1);
                expandAnimator.Play();
            }

            this.State = expand ? States.Expanding : States.Collapsing;
        }

        /// <summary>
        /// Returns the animator's Height range end: Min for collapsed, Max for expanded. Max is
        /// whatever SetupHeightAnimator last computed.
        /// </summary>
        public float ComputeHeight(bool expanded)
        {
            var item = expandAnimator.FindItem<float>(ItemIdentifiers.Height, UITransform);
            if (expanded == false)
            {
                return item.Min;
            }

            return item.Max;
        }

        /// <summary>
        /// The animator is loaded before base.Load and subscribed after it. The final instant
        /// collapse moves a fresh item out of its Invalid default, so items start collapsed.
        /// </summary>
        protected override void Load()
        {
            expandAnimator.LoadIfNecessary();

            base.Load();

            expandAnimator.EventTrigger += this.ExpandComponent_EventTrigger;
            expandAnimator.InProgressChange += this.ExpandAnimator_InProgressChange;

            UITransform.PositionOrSizeChange += UITransform_PositionOrSizeChange;

            SetExpand(false, true);
        }

        protected override void Unload()
        {
            UITransform.PositionOrSizeChange -= UITransform_PositionOrSizeChange;

            expandAnimator.EventTrigger -= this.ExpandComponent_EventTrigger;
            expandAnimator.InProgressChange -= this.ExpandAnimator_InProgressChange;
            
            base.Unload();
        }

        /// <summary>
        /// Sets the animator's maximum height to the expanded table's two margins plus its spacing
        /// plus both text heights. Example: margin 8, spacing 4, effects text 60 and title 24 give
        /// 8*2+4+60+24 = 104.
        /// </summary>
        private void SetupHeightAnimator()
        {
            if (this.Loaded == false)
            {
                return;
            }

            var item = expandAnimator.FindItem<float>(ItemIdentifiers.Height, UITransform);
            var computedHeight = expandedTable.Margin * 2 + expandedTable.Spacing + effectsLabel.TextHeightWithMargins + expandedTitle.TextHeightWithMargins;
            item.Max = computedHeight;

            if (State == States.Expanded)
            {
                SetExpand(expand:true, instant:true);
            }
        }

        private void ResetGroupsVisibility(bool expanded)
        {
            expandedTransform.VisibleSelf = expanded;
            collapsedTransform.VisibleSelf = !expanded;
        }

        /// <summary>
        /// In forward playback the collapsed group is hidden and the expanded group shown when
        /// their events fire; in reversed playback the opposite happens, so each group switches at
        /// its own point in the timeline.
        /// </summary>
        private void ExpandComponent_EventTrigger(UIAnimatorComponent source, StaticString eventTrigger)
        {
            if (eventTrigger == AnimatorEventTrigger.CollapsedGroup)
            {
                this.collapsedTransform.VisibleSelf = source.IsReversed;
                return;
            }

            if (eventTrigger == AnimatorEventTrigger.ExpandedGroup)
            {
                this.expandedTransform.VisibleSelf = source.IsReversed == false;
                return;
            }
        }

        /// <summary>
        /// Only the end of playback matters here: it settles a transitional State, while Expanded
        /// and Collapsed set by an instant snap are left alone.
        /// </summary>
        private void ExpandAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
        {
            if (inProgress == true)
            {
                return;
            }

            switch (this.State)
            {
                case States.Expanding:
                    this.State = States.Expanded;
                    break;

                case States.Collapsing:
                    this.State = States.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Text heights depend on the item's size, so only a size change recomputes the expanded
        /// height; moves alone are ignored.
        /// </summary>
        private void UITransform_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                SetupHeightAnimator();
            }
        }
    }
}
