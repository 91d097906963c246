/*
 * Shows the player's trophies on a profile screen: tab pages, a full list split into unlocked and
 * locked sections, a small "most recent" group, and a button that scrolls the list to a target.
 * DoPostLoad binds the trophy and persona services, wires the tabs and pre-creates items.
 * UpdateTrophyData then fills and sorts sortedTrophyInfos, counts unlocked and flagged entries,
 * raises TrophyDataUpdated and marks the trophy group dirty. The next Refresh rebuilds
 * allTrophyItems from that sorted list, reusing items by trophy name and returning leftovers to
 * the pool. UpdateTrophyData dereferences trophyService, so it needs DoPostLoad to have finished
 * and PreUnload not yet to have run.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mapping;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ProfileAchievementsPanel : UIPanel, ProfileScreen.IPanel, ProfileOverviewPanel.ITrophyDataProvider
    {
        [Header("Tabs and Content")]
        [SerializeField]
        private UIToggle[] achievementTabToggles;
        [SerializeField]
        private UIShowable[] achievementTabContents;

        [Header("Trophies")]
        [SerializeField]
        private UITransform trophyItemsPoolContainer;
        [SerializeField]
        private PrefabReference trophyItemPrefab;
        [SerializeField]
        private UITransform allTrophiesTable;
        [SerializeField]
        private UITransform trophiesLockedNoTrophies;
        [SerializeField]
        private UITransform trophiesUnlockedNoTrophies;
        [Header("Most recent trophies")]
        [SerializeField]
        private UITransform trophiesMostRecentGroup;
        [SerializeField]
        private UITransform trophiesMostRecentTable;

        [Header("Trophies animations")]
        [SerializeField]
        private UIButton trophiesGoToUnlockedButton;
        [SerializeField]
        private UITransform trophiesGoToUnlockedTarget;
        [SerializeField]
        private UIScrollView trophiesScrollView;
        [SerializeField]
        private UIAnimatorComponent trophiesScrollViewAnimator;

        /// <summary>
        /// Stays -1 until the first tab switch; holds -1 again if a switch comes from a toggle that
        /// is not in achievementTabToggles.
        /// </summary>
        private int currentTabIndex = -1;

        private Cyrotor.Mercury.PlayerProfile.ITrophyService trophyService;
        private IPersonaDatabaseService personaDatabaseService;
        /// <summary>
        /// Filled in DoPostLoad from the children of trophiesMostRecentTable, and nulled in both
        /// PreUnload and Unload.
        /// </summary>
        private ProfileAchievementsPanel_TrophyItem[] trophiesMostRecentItems;
        /// <summary>
        /// Kept in the same order as the filtered sortedTrophyInfos. During RefreshTrophies, moved
        /// items leave null holes behind them until the stale tail is cut off.
        /// </summary>
        private PerformanceList<ProfileAchievementsPanel_TrophyItem> allTrophyItems;
        private Pool<ProfileAchievementsPanel_TrophyItem> trophyItemPool;
        /// <summary>
        /// Sorted by CompareTrophiesDelegate, so validated (unlocked) entries form a prefix. Within
        /// that prefix, entries with failure flags sort ahead of clean ones.
        /// </summary>
        private ListOfStruct<TrophyInfo> sortedTrophyInfos = new ListOfStruct<TrophyInfo>();
        /// <summary>
        /// Length of the validated prefix of sortedTrophyInfos. Flagged entries are included in
        /// this count.
        /// </summary>
        private int unlockedTrophyCount;
        /// <summary>
        /// Counted only when isPublicBuild is true. Because flagged entries sort first, they are
        /// exactly the first entries of the unlocked prefix.
        /// </summary>
        private int invalidUnlockedTrophyCount;
        private bool trophyGroupIsDirty;
        /// <summary>
        /// Reset in Load from the application version's accessibility level. When true, flagged
        /// trophies are hidden from every list.
        /// </summary>
        private bool isPublicBuild = true;

        public event Action TrophyDataUpdated;

        /// <summary>
        /// Never blocks leaving the screen and offers no save or discard step.
        /// </summary>
        bool ProfileScreen.IPanel.RequestLeaveMenu(out Action saveCallback, out Action discardCallback)
        {
            saveCallback = null;
            discardCallback = null;
            return true;
        }

        /// <summary>
        /// Looked up in DoPostLoad. Each button click sets its Min and Max before the animator
        /// replays.
        /// </summary>
        private IUIAnimationItem<float> trophiesScrollViewAnimatorHeight;

        /// <summary>
        /// Shows the first clean unlocked trophies by skipping the flagged ones at the head of the
        /// list. Example: unlocked 5, invalid 2, three items show indexes 2, 3 and 4. With unlocked
        /// 3, only item 0 shows index 2 and the rest are hidden. Returns false when no clean
        /// unlocked trophy exists; RefreshTrophies then hides the whole group.
        /// </summary>
        public bool RefreshRecentTrophiesIfAny(ProfileAchievementsPanel_TrophyItem[] items)
        {
            if (this.unlockedTrophyCount - this.invalidUnlockedTrophyCount <= 0)
            {
                return false;
            }
            int i = items.Length;
            for (int j = 0; j < i; j++)
            {
                ProfileAchievementsPanel_TrophyItem profileAchievementsPanel_TrophyItem = items[j];
                if (j + this.invalidUnlockedTrophyCount >= this.unlockedTrophyCount)
                {
                    profileAchievementsPanel_TrophyItem.UITransform.VisibleSelf = false;
                }
                else
                {
                    profileAchievementsPanel_TrophyItem.UITransform.VisibleSelf = true;
                    ref TrophyInfo trophyInfo = ref this.sortedTrophyInfos.Data[j + this.invalidUnlockedTrophyCount];
                    profileAchievementsPanel_TrophyItem.Rebind(ref trophyInfo, this.personaDatabaseService);
                    profileAchievementsPanel_TrophyItem.RefreshCompletion(ref trophyInfo);
                }
            }
            return true;
        }

        /// <summary>
        /// The two services are awaited one after the other, and every later step runs only once
        /// both are bound.
        /// </summary>
        public IEnumerator DoPostLoad()
        {
            yield return Services.DoWaitForBindService<Cyrotor.Mercury.PlayerProfile.ITrophyService>(delegate (Cyrotor.Mercury.PlayerProfile.ITrophyService service)
            {
                this.trophyService = service;
            });
            yield return Services.DoWaitForBindService<IPersonaDatabaseService>(delegate (IPersonaDatabaseService service)
            {
                this.personaDatabaseService = service;
            });
            int i = this.achievementTabToggles.Length;
            for (int j = 0; j < i; j++)
            {
                this.achievementTabToggles[j].Switch += this.AchievementTabToggle_Switch;
            }
            if (i > 0)
            {
                // Selects the first tab so exactly one content page is visible from the start.
                this.AchievementTabToggle_Switch(this.achievementTabToggles[0], true);
            }
            if (i == 1)
            {
                // A single tab cannot switch to anything else, so its toggle is made
                // non-interactive.
                this.achievementTabToggles[0].UITransform.InteractiveSelf = false;
            }
            // Relies on the pool having been loaded in Load.
            this.trophyItemPool.ReserveItems(80);
            this.trophiesMostRecentTable.ReserveChildren(3, this.trophyItemPrefab.Transform, "Item");
            // The item count here is however many children carry the component, not necessarily
            // the three reserved.
            this.trophiesMostRecentItems = this.trophiesMostRecentTable.GetComponentsInChildren<ProfileAchievementsPanel_TrophyItem>();
            this.trophiesScrollViewAnimatorHeight = this.trophiesScrollViewAnimator.FindItem<float>(ItemIdentifiers.Y, null);
            yield break;
        }

        /// <summary>
        /// Undoes what DoPostLoad set up, including the toggle subscriptions.
        /// </summary>
        public void PreUnload()
        {
            this.trophiesScrollViewAnimatorHeight = null;
            this.trophiesMostRecentItems = null;
            int i = this.achievementTabToggles.Length;
            for (int j = 0; j < i; j++)
            {
                this.achievementTabToggles[j].Switch -= this.AchievementTabToggle_Switch;
            }
            this.trophyService = null;
            this.personaDatabaseService = null;
        }

        /// <summary>
        /// After sorting, the first entry with HasBeenValidated false ends the unlocked prefix.
        /// Example: V,V,V,L,L gives firstLockedIndex 3, so 3 are unlocked; with no locked entry the
        /// whole length counts. Listeners are notified before the panel is marked dirty, so the
        /// counts they read are already current.
        /// </summary>
        public void UpdateTrophyData()
        {
            this.trophyService.FillTrophyInfoCollection(this.sortedTrophyInfos);
            this.sortedTrophyInfos.Sort(new ListOfStruct<TrophyInfo>.CompareDelegate(this.CompareTrophiesDelegate));
            this.invalidUnlockedTrophyCount = 0;
            int firstLockedIndex = -1;
            int length = this.sortedTrophyInfos.Length;
            for (int i = 0; i < length; i++)
            {
                ref TrophyInfo trophyInfo = ref this.sortedTrophyInfos.Data[i];
                if (!trophyInfo.HasBeenValidated)
                {
                    firstLockedIndex = i;
                    break;
                }
                if (this.isPublicBuild && trophyInfo.FailureFlags != TrophyFailureFlags.None)
                {
                    this.invalidUnlockedTrophyCount++;
                }
            }
            // If every trophy is validated, firstLockedIndex is still -1 and the unlocked count
            // falls back to the full length.
            this.unlockedTrophyCount = ((firstLockedIndex >= 0) ? firstLockedIndex : length);
            if (this.TrophyDataUpdated != null)
            {
                this.TrophyDataUpdated();
            }
            this.trophyGroupIsDirty = true;
            base.Dirtyfy();
        }

        protected override void Load()
        {
            // The container and button are loaded before base.Load; the pool and click handler
            // below depend on them.
            this.trophyItemsPoolContainer.LoadIfNecessary();
            this.trophiesGoToUnlockedButton.LoadIfNecessary();
            base.Load();
            // The callback given to the pool hides an item's transform.
            this.trophyItemPool.Load(this.trophyItemsPoolContainer, this.trophyItemPrefab, delegate (ProfileAchievementsPanel_TrophyItem x)
            {
                x.UITransform.VisibleSelf = false;
            }, null);
            this.trophiesGoToUnlockedButton.LeftClick += this.LastUnlockedGroupButton_LeftClick;
            this.isPublicBuild = (int)Cyrotor.Framework.Application.Version.Accessibility >= 4;
        }

        protected override void Unload()
        {
            this.trophiesMostRecentItems = null;
            this.trophiesGoToUnlockedButton.LeftClick -= this.LastUnlockedGroupButton_LeftClick;
            this.trophyItemPool.Unload();
            base.Unload();
        }

        /// <summary>
        /// The costly rebuild runs only after UpdateTrophyData has set the dirty flag.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            if (this.trophyGroupIsDirty)
            {
                this.RefreshTrophies();
            }
        }

        /// <summary>
        /// Rebuilds allTrophyItems to match the filtered sorted list. Example: old [A,B,C,D], new
        /// [B,A]. B is found at 1, nulled and inserted at 0 → [B,A,null,C,D]. A is found at 1 →
        /// [B,A,null,null,C,D]. The tail after index 2 is released, skipping nulls, then removed.
        /// </summary>
        private void RefreshTrophies()
        {
            this.trophyGroupIsDirty = false;
            int unlockedCount = 0;
            int lockedCount = 0;
            int length = this.sortedTrophyInfos.Length;
            for (int i = 0; i < length; i++)
            {
                ref TrophyInfo trophyInfo = ref this.sortedTrophyInfos.Data[i];
                // In public builds, flagged trophies get no item at all.
                if (!this.isPublicBuild || trophyInfo.FailureFlags == TrophyFailureFlags.None)
                {
                    this.BindAndRefreshTrophyIfNecessary(ref trophyInfo, ref unlockedCount, ref lockedCount);
                }
            }
            int usedItemCount = unlockedCount + lockedCount;
            int count = this.allTrophyItems.Count;
            for (int j = usedItemCount; j < count; j++)
            {
                ProfileAchievementsPanel_TrophyItem profileAchievementsPanel_TrophyItem = this.allTrophyItems.Data[j];
                // Nulls here are items that were moved forward earlier in this pass, so they must
                // not be released.
                if (profileAchievementsPanel_TrophyItem != null)
                {
                    profileAchievementsPanel_TrophyItem.UITransform.VisibleSelf = false;
                    this.trophyItemPool.ReleaseItem(profileAchievementsPanel_TrophyItem);
                }
            }
            int staleItemCount = count - usedItemCount;
            if (staleItemCount > 0)
            {
                this.allTrophyItems.RemoveRange(usedItemCount, staleItemCount);
            }
            // Each section's placeholder shows only when that section has no items.
            this.trophiesLockedNoTrophies.VisibleSelf = (lockedCount == 0);
            this.trophiesUnlockedNoTrophies.VisibleSelf = (unlockedCount == 0);
            this.trophiesMostRecentGroup.VisibleSelf = this.RefreshRecentTrophiesIfAny(this.trophiesMostRecentItems);
        }

        /// <summary>
        /// The search starts at outputIndex so items already placed in this pass are not taken
        /// again. Reused items only refresh their completion, while new pool items are rebound
        /// first. Unlocked entries all come first in sorted order, so each section count grows in
        /// display order.
        /// </summary>
        private void BindAndRefreshTrophyIfNecessary(ref TrophyInfo info, ref int unlockedCount, ref int lockedCount)
        {
            int outputIndex = unlockedCount + lockedCount;
            ProfileAchievementsPanel_TrophyItem profileAchievementsPanel_TrophyItem = null;
            int existingIndex = this.IndexOfTrophy(info.TrophyName, outputIndex);
            if (existingIndex >= 0)
            {
                profileAchievementsPanel_TrophyItem = this.allTrophyItems.Data[existingIndex];
                this.allTrophyItems.Data[existingIndex] = null;
            }
            else
            {
                profileAchievementsPanel_TrophyItem = this.trophyItemPool.GetOrCreateItem(false);
                profileAchievementsPanel_TrophyItem.Rebind(ref info, this.personaDatabaseService);
            }
            this.allTrophyItems.Insert(outputIndex, profileAchievementsPanel_TrophyItem);
            profileAchievementsPanel_TrophyItem.RefreshCompletion(ref info);
            if (info.HasBeenValidated)
            {
                // Places the item after its section's placeholder, offset by its position within
                // that section.
                profileAchievementsPanel_TrophyItem.transform.SetSiblingIndex(this.GetSiblingIndexForTrophy(unlockedCount, info.HasBeenValidated));
                unlockedCount++;
                return;
            }
            profileAchievementsPanel_TrophyItem.transform.SetSiblingIndex(this.GetSiblingIndexForTrophy(lockedCount, info.HasBeenValidated));
            lockedCount++;
        }

        /// <summary>
        /// Skips the null holes left by items that were moved earlier.
        /// </summary>
        private int IndexOfTrophy(StaticString trophyName, int startingIndex = 0)
        {
            int count = this.allTrophyItems.Count;
            for (int i = startingIndex; i < count; i++)
            {
                ProfileAchievementsPanel_TrophyItem profileAchievementsPanel_TrophyItem = this.allTrophyItems.Data[i];
                if (profileAchievementsPanel_TrophyItem != null && profileAchievementsPanel_TrophyItem.TrophyName == trophyName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Ordering: validated first, then higher FailureFlags first. When either entry has made
        /// progress, higher CurrentValue/Threshold comes next, counting 0 when Threshold is not
        /// positive. Example: 5/10 = 0.5 and 3/4 = 0.75 puts the second one first. The trophy name
        /// breaks any remaining ties.
        /// </summary>
        private int CompareTrophiesDelegate(ref TrophyInfo lhs, ref TrophyInfo rhs)
        {
            int comparison = -lhs.HasBeenValidated.CompareTo(rhs.HasBeenValidated);
            if (comparison != 0)
            {
                return comparison;
            }
            comparison = -lhs.FailureFlags.CompareTo(rhs.FailureFlags);
            if (comparison != 0)
            {
                return comparison;
            }
            if (lhs.CurrentValue > 0.0 || rhs.CurrentValue > 0.0)
            {
                double lhsProgress = (lhs.Threshold > 0.0) ? (lhs.CurrentValue / lhs.Threshold) : 0.0;
                double rhsProgress = (rhs.Threshold > 0.0) ? (rhs.CurrentValue / rhs.Threshold) : 0.0;
                comparison = -lhsProgress.CompareTo(rhsProgress);
                if (comparison != 0)
                {
                    return comparison;
                }
            }
            return lhs.TrophyName.CompareTo(ref rhs.TrophyName);
        }

        /// <summary>
        /// Example: placeholder at sibling index 2 and sortedIndex 0 gives 3. The placeholder's
        /// index is read fresh on each call, so earlier moves are taken into account.
        /// </summary>
        private int GetSiblingIndexForTrophy(int sortedIndex, bool isUnlocked)
        {
            if (isUnlocked)
            {
                return this.trophiesUnlockedNoTrophies.transform.GetSiblingIndex() + sortedIndex + 1;
            }
            return this.trophiesLockedNoTrophies.transform.GetSiblingIndex() + sortedIndex + 1;
        }

        /// <summary>
        /// The state argument is ignored: the sending toggle always becomes current and every other
        /// toggle is forced off. The achievementTabContents array is indexed in parallel with
        /// achievementTabToggles.
        /// </summary>
        private void AchievementTabToggle_Switch(IUIToggle toggle, bool state)
        {
            this.currentTabIndex = Array.IndexOf<IUIToggle>(this.achievementTabToggles, toggle);
            int toggleCount = this.achievementTabToggles.Length;
            for (int i = 0; i < toggleCount; i++)
            {
                bool isCurrentTab = i == this.currentTabIndex;
                this.achievementTabToggles[i].State = isCurrentTab;
                this.achievementTabContents[i].UpdateVisibility(isCurrentTab, false);
            }
        }

        /// <summary>
        /// Does nothing when the content already fits within the view height minus both margins.
        /// </summary>
        private void LastUnlockedGroupButton_LeftClick(IUIButton source)
        {
            float height = this.trophiesScrollView.Content.Height;
            if (height <= this.trophiesScrollView.UITransform.Height - this.trophiesScrollView.TopMargin - this.trophiesScrollView.BottomMargin)
            {
                return;
            }
            float topMargin = this.trophiesScrollView.TopMargin;
            float minContentY = this.trophiesScrollView.UITransform.Height - height - this.trophiesScrollView.BottomMargin;
            // The content Y is chosen so the target sits at the top margin, clamped between
            // bottom-aligned content (minContentY) and topMargin. Example: view 500, margins 20,
            // content 1000 gives a range of [-520, 20]. A target-to-content difference of 300
            // gives -280.
            float max = Mathf.Clamp(-(this.trophiesGoToUnlockedTarget.GlobalPosition.y - this.trophiesScrollView.Content.GlobalPosition.y) + this.trophiesScrollView.TopMargin, minContentY, topMargin);
            // The animation runs from the current content Y to the computed position.
            this.trophiesScrollViewAnimatorHeight.Min = this.trophiesScrollView.Content.Y;
            this.trophiesScrollViewAnimatorHeight.Max = max;
            this.trophiesScrollViewAnimator.ResetToBeginning(false);
            this.trophiesScrollViewAnimator.Play();
        }
    }
}
