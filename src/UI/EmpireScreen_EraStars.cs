/*
 * Runs the era stars section of the empire screen's culture panel. It fills one of two pooled item
 * tables, regular era stars for later eras or prehistory items for era 0, and shows a combined
 * count of unlocked stars. DoPostLoad prepares both pools and collects separator images. Bind
 * calls Refresh, and Unbind returns every item to its pool and hides the separators. In prehistory
 * the separators are interleaved between the items by sibling index, and more are cloned when
 * needed. When the scenario disables era stars, only a message is shown and Refresh does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Cyrotor.Framework.Localization;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EmpireScreen_EraStars : EmpireScreen_CulturePanelSection
    {
        [SerializeField] private UITransform instructionsTable;
        [SerializeField] private UILabel instructionsLabel;
        [SerializeField] private UILabel eraStarsCountLabel;
        [SerializeField] private UILabel otherInstructionsLabel;

        [Header("Regulars")]
        [SerializeField] private UITransform eraStarsGroup;
        [SerializeField] private EmpireScreen_EraStarItem eraStarItemAffinity;
        /// <summary>
        /// Not serialized, so it is created at runtime in DoPostLoad by cloning eraStarItemAffinity
        /// under the items table.
        /// </summary>
        [NonSerialized] private EmpireScreen_EraStarItem eraStarItemSample;
        [SerializeField] private UITable2D eraStarItemsTable;

        [Header("Prehistory-specials")]
        [SerializeField] private UITransform prehistoryEraStarsGroup;
        [SerializeField] private EmpireScreen_PrehistoryEraStarItem prehistoryEraStarItemSample;
        [SerializeField] private UITable1D prehistoryEraStarItemsTable;
        [SerializeField] private UITransform messageIfDisabled;

        /// <summary>
        /// Both pools are loaded in DoPostLoad and unloaded in PreUnload; between those calls Bind
        /// and Unbind draw items from them and return them.
        /// </summary>
        private Pool<EmpireScreen_EraStarItem> eraStarItemsPool;
        private Pool<EmpireScreen_PrehistoryEraStarItem> prehistoryEraStarItemsPool;

        private List<EmpireScreen_EraStarItem> currentEraStarItems = new List<EmpireScreen_EraStarItem>();
        private List<EmpireScreen_PrehistoryEraStarItem> prehistoryEraStarItems = new List<EmpireScreen_PrehistoryEraStarItem>();
        /// <summary>
        /// Image children of the prehistory table that are not prehistory items. The list can grow
        /// when RefreshEraStarsInPrehistory clones its first entry.
        /// </summary>
        private List<UIImage> allPrehistoryEraStarItemsSeparators = new List<UIImage>();

        public override IEnumerator DoPostLoad()
        {
            // The clone is made only once, so reloading keeps the same sample.
            if (eraStarItemSample == null)
            {
                eraStarItemSample = eraStarItemsTable.UITransform.InstantiateChild(eraStarItemAffinity.transform).GetComponent<EmpireScreen_EraStarItem>();
            }

            eraStarItemsPool.Load(eraStarItemsTable, eraStarItemSample, LoadEraStarItem, UnloadEraStarItem);
            // The coroutine waits until the items are reserved before it moves on to the
            // prehistory pool.
            yield return eraStarItemsPool.DoReserveItems(6);  // Manually reserve cards up to the max amount

            prehistoryEraStarItemsPool.Load(prehistoryEraStarItemsTable, prehistoryEraStarItemSample, LoadPrehistoryEraStarItem, UnloadPrehistoryEraStarItem);
            yield return prehistoryEraStarItemsPool.DoReserveItems(2);  // Manually reserve cards up to the max amount

            // Gather in a list all children that are images but not prehistory star items, i.e. the white markers.
            int childCount = prehistoryEraStarItemsTable.UITransform.Children.Count;
            for (int childIndex = 0; childIndex < childCount; childIndex++)
            {
                UIImage image = prehistoryEraStarItemsTable.UITransform.Children.Data[childIndex].GetComponent<UIImage>();
                if (image != null && image.GetComponent<EmpireScreen_PrehistoryEraStarItem>() == null)
                {
                    allPrehistoryEraStarItemsSeparators.Add(image);
                }
            }
        }
        
        public override void PreUnload()
        {
            eraStarItemsPool.Unload();
            prehistoryEraStarItemsPool.Unload();
            allPrehistoryEraStarItemsSeparators.Clear();
        }

        /// <summary>
        /// When era stars are disabled, Refresh returns early, so the groups hidden here stay
        /// hidden.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            bool enabled = ScenarioUtils.AreEraStarsEnabled;
            instructionsTable.VisibleSelf = enabled;
            eraStarsGroup.VisibleSelf = enabled;
            prehistoryEraStarsGroup.VisibleSelf = enabled;
            messageIfDisabled.VisibleSelf = !enabled;
        }

        public override void OnPresentationShuttingDown()
        {
            base.OnPresentationShuttingDown();
        }

        public override void Bind(int eraIndex)
        {
            // The base binding runs before Refresh, which reads EraIndex and IsPresentEra.
            base.Bind(eraIndex);
            Refresh();
            SetAsActive(IsPresentEra);
        }

        public override void Unbind()
        {
            // Items go back to their pools. The separators, which are not pooled, are hidden
            // separately.
            BindingUtils.EraStars.Clear(ref eraStarItemsPool, eraStarItemAffinity, currentEraStarItems);
            BindingUtils.EraStars.Clear(ref prehistoryEraStarItemsPool, prehistoryEraStarItems);

            int separatorsCount = allPrehistoryEraStarItemsSeparators.Count;
            for (int separatorIndex = 0; separatorIndex < separatorsCount; separatorIndex++)
            {
                allPrehistoryEraStarItemsSeparators[separatorIndex].UITransform.VisibleSelf = false;
            }
        }

        public override void Refresh()
        {
            if (!ScenarioUtils.AreEraStarsEnabled)
            {
                return;
            }

            EraStarInfo[] allEraStarInfo = FindEraStarInfo();
            ref EraStarCatchupInfo catchupInfo = ref FindEraStarCatchupInfo();

            // Era index 0 is treated as prehistory. Only in that era are both instruction labels
            // and the prehistory group shown; the regular group is shown otherwise.
            bool isPrehistory = (EraIndex == 0);
            instructionsLabel.UITransform.VisibleSelf = isPrehistory;
            otherInstructionsLabel.UITransform.VisibleSelf = isPrehistory;
            eraStarsGroup.VisibleSelf = !isPrehistory;
            prehistoryEraStarsGroup.VisibleSelf = isPrehistory;

            if (!isPrehistory)
            {
                BindingUtils.EraStars.Refresh(ref eraStarItemsPool, eraStarItemAffinity, FindFactionDefinition().GameplayOrientation, currentEraStarItems, allEraStarInfo);
            }
            else
            {
                RefreshEraStarsInPrehistory(allEraStarInfo, ref catchupInfo);
            }

            // The instructions parent's bottom anchor is offset by the height of the visible
            // group, so that container follows whichever group is on screen.
            float bottomAnchorOffset = isPrehistory ? prehistoryEraStarsGroup.Height : eraStarsGroup.Height;
            instructionsLabel.UITransform.Parent.BottomAnchor = instructionsLabel.UITransform.Parent.BottomAnchor.SetOffset(bottomAnchorOffset);

            RefreshEraStarsCount(allEraStarInfo, ref catchupInfo, isPrehistory);
            RefreshStampTags();
        }

        /// <summary>
        /// Pooled items start hidden until they are bound.
        /// </summary>
        private static void LoadEraStarItem(EmpireScreen_EraStarItem item)
        {
            item.UITransform.VisibleSelf = false;
        }

        private static void UnloadEraStarItem(EmpireScreen_EraStarItem item)
        {
        }

        private static void LoadPrehistoryEraStarItem(EmpireScreen_PrehistoryEraStarItem item)
        {
            item.UITransform.VisibleSelf = false;
        }

        private static void UnloadPrehistoryEraStarItem(EmpireScreen_PrehistoryEraStarItem item)
        {
        }

        private void RefreshStampTags()
        {
            StampUtils.RefreshTagsIfLoaded(ref Stamp, EraStars_Tagger);
        }

        /// <summary>
        /// Produces the era-zero help tag only when the local empire index is 0. Otherwise the tag
        /// is empty and the method returns false.
        /// </summary>
        private bool EraStars_Tagger(out StaticString tag)
        {
            tag = StaticString.Empty;
            if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == 0)
            {
                tag = HelpLayerTags.EraZeroTag;
                return true;
            }
            return false;
        }

        private void RefreshEraStarsInPrehistory(EraStarInfo[] allEraStarInfo, ref EraStarCatchupInfo eraStarCatchupInfo)
        {
            BindingUtils.EraStars.Refresh(ref prehistoryEraStarItemsPool, prehistoryEraStarItems, allEraStarInfo);

            // Show and position white separators (or instantiate new ones if needed) so all slots are separated, except for the "no previous era" markers
            int prehistorySeparatorsCount = allPrehistoryEraStarItemsSeparators.Count;
            // The check is needed because new separators are cloned from entry 0. With no
            // separators collected, the items are left in their current order.
            if (prehistorySeparatorsCount > 0)
            {
                int currentSeparatorIndex = 0;
                int siblingIndex = 1; // Position 0 is the "previous era" white indicator

                // Item 0 is not moved. Each later item gets a separator before it, at rising
                // sibling indices starting at 1. Example: 3 items place a separator at 1, item 1
                // at 2, a separator at 3 and item 2 at 4.
                for (int prehistoryItemIndex = prehistoryEraStarItems.Count, itemIndex = 1; itemIndex < prehistoryItemIndex; itemIndex++)
                {
                    if (currentSeparatorIndex >= prehistorySeparatorsCount)
                    {
                        allPrehistoryEraStarItemsSeparators.Add(prehistoryEraStarItemsTable.UITransform.InstantiateChild(allPrehistoryEraStarItemsSeparators[0].transform).GetComponent<UIImage>());
                        prehistorySeparatorsCount++;
                    }

                    UIImage separator = allPrehistoryEraStarItemsSeparators[currentSeparatorIndex++];
                    separator.transform.SetSiblingIndex(siblingIndex++);
                    separator.UITransform.VisibleSelf = true;
                    prehistoryEraStarItems[itemIndex].transform.SetSiblingIndex(siblingIndex++);
                }

                // Separators left over from a longer earlier list are hidden.
                for (; currentSeparatorIndex < prehistorySeparatorsCount; currentSeparatorIndex++)
                {
                    allPrehistoryEraStarItemsSeparators[currentSeparatorIndex].UITransform.VisibleSelf = false;
                }
            }

            instructionsLabel.Text = TextUtils.Localize("%EmpireScreenEraStarsInstructions1");
            // The present era reads the live empire requirement. A past era reads the requirement
            // stored in that era's summary.
            int requirement = IsPresentEra ? (int)GameUtils.GetCurrentEmpireInfo().EraStarsRequirement : (int)FindEraSummary().EraStarRequirement;
            // A shared one-element parameter array is reused, and its single slot is overwritten
            // before each use.
            LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[1];
            parameters[0] = new LocalizedStringParameter() { FloatValue = requirement, StringValue = requirement.ToString() };
            Helpers.TextUtils.SetParameterAsVariableFormat(ref parameters[0]);
            otherInstructionsLabel.Text = TextUtils.Localize("%EmpireScreenEraStarsInstructions2", parameters);
        }

        /// <summary>
        /// Sums the threshold counts and levels of entries with a non-negative PoolAllocationIndex.
        /// The catch-up level is added only to the unlocked total. Example: levels 2 and 1 over 3
        /// thresholds each, plus catch-up 1, give 4 of 6.
        /// </summary>
        private void RefreshEraStarsCount(EraStarInfo[] allEraStarInfo, ref EraStarCatchupInfo eraStarCatchupInfo, bool isPrehistory)
        {
            int totalCount = 0;
            int unlockedCount = 0;

            int eraStarsCount = allEraStarInfo.Length;
            for (int eraStarIndex = 0; eraStarIndex < eraStarsCount; eraStarIndex++)
            {
                ref EraStarInfo eraStarInfo = ref allEraStarInfo[eraStarIndex];
                if (eraStarInfo.PoolAllocationIndex < 0)
                {
                    continue;
                }

                totalCount += eraStarInfo.Thresholds?.Length ?? 0;
                unlockedCount += eraStarInfo.Level;
            }

            unlockedCount += eraStarCatchupInfo.Level;

            if (isPrehistory)
            {
                // Prehistory shows only the unlocked count, with no total.
                eraStarsCountLabel.Text = FormatUtils.FormatAmount(unlockedCount);
                return;
            }

            eraStarsCountLabel.Text = FormatUtils.FormatRatio(unlockedCount, totalCount);
        }
    }
}
