/*
 * Presents the end-game fame breakdown for one era. Bind gathers the deeds an empire won in the
 * era's turn window and its era stars, sums each group's fame, and credits the rest of the era's
 * fame to an other-rewards group. PlayAnimations then runs the groups in order (deeds, era stars,
 * other rewards) through animator events: "UpdateFame" reports a group's fame through
 * AddFameValue, "NextItem" steps through its items, and "End" passes to the next group until
 * OnEndAnimations fires. The groups share animatedItemIndex as their cursor, so only one runs at a
 * time. Load must come before Bind, because it creates the deed pool and era star items and
 * subscribes the animator events.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class EndGameAvatarPresentationPanel_FameGroup : UIComponent
    {
        #region Event
        /// <summary>
        /// Raised with a group's fame total when that group's animator emits "UpdateFame"; every
        /// call in this class passes false as the second argument.
        /// </summary>
        public event Action<FixedPoint, bool> AddFameValue;

        /// <summary>
        /// Raised once the chain finishes: either after the other-rewards animator ends, or
        /// straight after the era stars when no other-rewards fame is left.
        /// </summary>
        public event Action OnEndAnimations;
        #endregion

        #region Serialized
        [Header("Animations"), SerializeField]
        UIAnimatorComponent deedsShowAnimation;
        [SerializeField]
        UIAnimatorComponent deedsShineAnimation;
        [SerializeField]
        UIAnimatorComponent eraStarsShowAnimation;
        [SerializeField]
        UIAnimatorComponent eraStarsShineAnimation;
        [SerializeField]
        UIAnimatorComponent otherRewardShineAnimation;

        [SerializeField]
        UILabel eraNameLabel;
        [SerializeField]
        UILabel eraSymbolLabel;

        [Header("OtherFameRewards"), SerializeField]
        UITransform otherFameRewardsGroup;

        [Header("Deeds"), SerializeField]
        UILabel deedsCountLabel;
        [SerializeField]
        UITable2D deedsTable;
        [SerializeField]
        EndGameAvatarPresentationPanel_DeedItem deedSample;
        /// <summary>
        /// Supplies deed rows parented under deedsTable; Load sets it up with callbacks that hide
        /// each row and subscribe it to DeedItem_TriggerEvent.
        /// </summary>
        Pool<EndGameAvatarPresentationPanel_DeedItem> deedItemPool;

        [Header("Era Stars"), SerializeField]
        UILayout eraStarsTable;
        [SerializeField]
        EndGameAvatarPresentationPanel_EraStarItem eraStarCatchupItem;
        [SerializeField]
        EndGameAvatarPresentationPanel_EraStarItem eraStarItemSample;
        #endregion
        #region Fields
        /// <summary>
        /// Cursor of the item being revealed in whichever group is animating; -1 means none yet,
        /// and each group start resets it so the first "NextItem" moves to index 0.
        /// </summary>
        int animatedItemIndex = -1;
        public void PlayAnimations ()
        {
            AnimateDeedGroup();
        }

        /// <summary>
        /// Snaps every animator and item to a final state without playing. With showFameGroup the
        /// animators jump to their end and every bound item is shown at once; otherwise they rewind
        /// and all items are hidden. Only the first boundEraStarsCount era star items are shown,
        /// matching what BindEraStars filled, while hiding covers the whole array.
        /// </summary>
        public void ResetAnimations(bool showFameGroup, bool apply)
        {
            // Pausing first stops any running sequence, so no further trigger events advance the
            // chain after the reset.
            this.deedsShowAnimation.Pause();
            this.deedsShineAnimation.Pause();
            this.eraStarsShowAnimation.Pause();
            this.eraStarsShineAnimation.Pause();
            this.otherRewardShineAnimation.Pause();

            if (showFameGroup)
            {
                this.deedsShowAnimation.ResetToEnd(apply);
                this.deedsShineAnimation.ResetToEnd(apply);
                this.eraStarsShowAnimation.ResetToEnd(apply);
                this.eraStarsShineAnimation.ResetToEnd(apply);
                this.otherRewardShineAnimation.ResetToEnd(apply);
                for (int i = 0, iLength = this.currentDeedItems.Count; i < iLength; ++i)
                {
                    this.currentDeedItems[i].ShowItem(true);
                }
                for (int i = 0, iLength = this.boundEraStarsCount; i < iLength; ++i)
                {
                    this.currentEraStarItems[i].ShowItem(true);
                }

                if (this.hasCatchupEraStar)
                {
                    this.eraStarCatchupItem.ShowItem(true);
                }
            }
            else
            {
                this.deedsShowAnimation.ResetToBeginning(apply);
                this.deedsShineAnimation.ResetToBeginning(apply);
                this.eraStarsShowAnimation.ResetToBeginning(apply);
                this.eraStarsShineAnimation.ResetToBeginning(apply);
                this.otherRewardShineAnimation.ResetToBeginning(apply);
                for (int i = 0, iLength = this.currentDeedItems.Count; i < iLength; ++i)
                {
                    this.currentDeedItems[i].HideItem();
                }
                for (int i = 0, iLength = this.currentEraStarItems.Length; i < iLength; ++i)
                {
                    this.currentEraStarItems[i].HideItem();
                }
                this.eraStarCatchupItem.HideItem();
            }
        }

        /// <summary>
        /// Both deed animators share one handler and both era star animators share another, so an
        /// "End" from either animator of a group reaches the same check. Unload undoes each
        /// subscription through UnbindAnimationEvents.
        /// </summary>
        void BindAnimationsEvents()
        {
            this.deedsShowAnimation.EventTrigger += DeedsGroup_TriggerEvent;
            this.deedsShineAnimation.EventTrigger += DeedsGroup_TriggerEvent;
            this.eraStarsShowAnimation.EventTrigger += EraStarsGroup_TriggerEvent;
            this.eraStarsShineAnimation.EventTrigger += EraStarsGroup_TriggerEvent;
            this.otherRewardShineAnimation.EventTrigger += OtherRewardsGroup_TriggerEvent;
        }

        void UnbindAnimationEvents()
        {
            this.deedsShowAnimation.EventTrigger -= DeedsGroup_TriggerEvent;
            this.deedsShineAnimation.EventTrigger -= DeedsGroup_TriggerEvent;
            this.eraStarsShowAnimation.EventTrigger -= EraStarsGroup_TriggerEvent;
            this.eraStarsShineAnimation.EventTrigger -= EraStarsGroup_TriggerEvent;
            this.otherRewardShineAnimation.EventTrigger -= OtherRewardsGroup_TriggerEvent;
        }

        /// <summary>
        /// Starts the deed group; its animator's "NextItem" event hands control to AnimateNextDeed.
        /// </summary>
        void AnimateDeedGroup()
        {
            this.animatedItemIndex = -1;
            this.deedsShowAnimation.Play();
        }

        /// <summary>
        /// Reveals the next deed row, and each row's own "NextItem" event calls back here, so rows
        /// appear one after another. Past the last row the shine animation plays. With three deeds,
        /// calls move the index to 0, 1 and 2 and show those rows; the fourth call reaches 3 and
        /// plays the shine.
        /// </summary>
        void AnimateNextDeed()
        {
            ++this.animatedItemIndex;
            if (this.animatedItemIndex == this.currentDeedItems.Count)
            {
                this.deedsShineAnimation.Play();
            }
            else
            {
                this.currentDeedItems[this.animatedItemIndex].ShowItem();
            }
        }

        /// <summary>
        /// Starts the era star group with the shared cursor reset.
        /// </summary>
        void AnimateEraStarsGroup()
        {
            this.animatedItemIndex = -1;
            this.eraStarsShowAnimation.Play();
        }

        /// <summary>
        /// Advances through the bound era star items, starting each one's fx before showing it.
        /// Once past them, the catchup star is shown if there is one, and after that the shine
        /// plays if the stars earned any fame. For two bound stars plus a catchup star, index 0 and
        /// 1 show stars, 2 shows the catchup star and 3 plays the shine.
        /// </summary>
        void AnimateNextEraStar()
        {
            ++this.animatedItemIndex;
            if (this.animatedItemIndex >= this.boundEraStarsCount)
            {
                if (this.hasCatchupEraStar && this.animatedItemIndex == this.boundEraStarsCount)
                {
                    this.eraStarCatchupItem.ShowItem();
                }
                else if (this.eraStarsFameValue > 0)
                {
                    this.eraStarsShineAnimation.Play();
                }
                else
                {
                    this.eraStarsShowAnimation.Play();
                }
            }
            else
            {
                this.currentEraStarItems[this.animatedItemIndex].StartFx();
                this.currentEraStarItems[this.animatedItemIndex].ShowItem();
            }
        }

        /// <summary>
        /// Last group: with no leftover fame the chain ends here without playing the other-rewards
        /// shine.
        /// </summary>
        void AnimateOtherFameRewards()
        {
            if (this.otherRewardsFameValue > FixedPoint.Zero)
            {
                this.otherRewardShineAnimation.Play();
            }
            else
            {
                this.OnEndAnimations?.Invoke();
            }
        }
        #endregion
        #region UI Events
        private void DeedsGroup_TriggerEvent(UIAnimatorComponent animator, StaticString eventName)
        {
            if (eventName == KeyUpdateFame)
            {
                AddFameValue?.Invoke(this.deedsFameValue, false);
            }
            else if (eventName == KeyNextItem)
            {
                // With no deeds, the show animation keeps running to its own "End", which then
                // moves on. Otherwise it is paused and the rows take over the stepping.
                if (this.currentDeedItems.Count > 0)
                {
                    this.deedsShowAnimation.Pause();
                    this.AnimateNextDeed();
                }
            }
            else if (eventName == KeyEnd)
            {
                // Moves to the era stars only when there were no deeds, or when the cursor has
                // reached the deed count, which first happens as the shine starts.
                if (this.currentDeedItems.Count == 0 || this.animatedItemIndex == this.currentDeedItems.Count)
                {
                    this.AnimateEraStarsGroup();
                }
            }
        }

        private void EraStarsGroup_TriggerEvent(UIAnimatorComponent animator, StaticString eventName)
        {
            if (eventName == KeyUpdateFame)
            {
                AddFameValue?.Invoke(this.eraStarsFameValue, false);
            }
            else if (eventName == KeyNextItem)
            {
                // Same hand-off as the deed group: the show animation pauses and the items step
                // themselves, unless there are no items at all.
                if (this.currentEraStarItems.Length != 0)
                {
                    this.eraStarsShowAnimation.Pause();
                    this.AnimateNextEraStar();
                }
            }
            else if (eventName == KeyEnd)
            {
                // Proceeds to the other rewards when the stars earned no fame or the cursor has
                // passed every bound star.
                if (this.eraStarsFameValue == 0 || this.animatedItemIndex >= this.boundEraStarsCount)
                {
                    this.AnimateOtherFameRewards();
                }
            }
        }

        private void OtherRewardsGroup_TriggerEvent(UIAnimatorComponent animator, StaticString eventName)
        {
            if (eventName == KeyUpdateFame)
            {
                AddFameValue?.Invoke(this.otherRewardsFameValue, false);
            }
            else if (eventName == KeyEnd)
            {
                this.OnEndAnimations?.Invoke();
            }
        }

        /// <summary>
        /// Each deed row signals when its own reveal is done, which reveals the next row.
        /// </summary>
        private void DeedItem_TriggerEvent(UIAnimatorComponent animator, StaticString eventName)
        {
            if (eventName == KeyNextItem)
            {
                this.AnimateNextDeed();
            }
        }

        private void EraStarItem_TriggerEvent(UIAnimatorComponent animator, StaticString eventName)
        {
            if (eventName == KeyNextItem)
            {
                this.AnimateNextEraStar();
            }
        }
        #endregion
        #region Interface
        private static readonly StaticString KeyEnd = new StaticString("End");
        private static readonly StaticString KeyNextItem = new StaticString("NextItem");
        private static readonly StaticString KeyUpdateFame = new StaticString("UpdateFame");
        /// <summary>
        /// Deed rows currently taken from the pool, in the same order as currentDeedInfos.
        /// </summary>
        private List<EndGameAvatarPresentationPanel_DeedItem> currentDeedItems = new List<EndGameAvatarPresentationPanel_DeedItem>();
        /// <summary>
        /// Deeds won in the bound era, refilled by GetWonDeedsByEmpireAtEra on each Bind.
        /// </summary>
        private ListOfStruct<CompetitiveDeedInfo> currentDeedInfos = new ListOfStruct<CompetitiveDeedInfo>();
        /// <summary>
        /// Era star items under eraStarsTable, created by ReserveEraStars. It may hold more items
        /// than were bound, and it is null after Unload.
        /// </summary>
        private EndGameAvatarPresentationPanel_EraStarItem[] currentEraStarItems;

        /// <summary>
        /// Number of era star entries bound by the last BindEraStars; items from this index onward
        /// are hidden.
        /// </summary>
        private int boundEraStarsCount;
        private bool hasCatchupEraStar;

        FixedPoint otherRewardsFameValue;
        FixedPoint deedsFameValue;
        FixedPoint eraStarsFameValue;

        /// <summary>
        /// Fills the labels, deeds and era stars for one era, then sets other-rewards fame to what
        /// eraFame leaves after deeds and era stars: for eraFame 100, deeds 30 and era stars 50,
        /// other rewards are 20. The three values are zeroed first because BindEraStars adds to
        /// eraStarsFameValue instead of assigning it.
        /// </summary>
        public void Bind(EndGameSnapshot.Data endGameData, ref CivilizationInfo civilizationInfo, int empireIndex, int eraIndex, FixedPoint eraFame)
        {
            this.otherRewardsFameValue = FixedPoint.Zero;
            this.deedsFameValue = FixedPoint.Zero;
            this.eraStarsFameValue = FixedPoint.Zero;

            StaticString eraDefinitionName = Cyrotor.Mercury.UI.Utils.GameUtils.Eras.GetEraDefinition(eraIndex).Name;
            EraUIMapper eraMapper = Utils.DataUtils.GetUIMapper<EraUIMapper>(eraDefinitionName);
            // Falls back to the raw definition name when there is no mapper or it has no full
            // name.
            this.eraNameLabel.Text = eraMapper?.EraFullName ?? eraDefinitionName;
            this.eraSymbolLabel.Text = Utils.FormatUtils.ToRoman(eraIndex);

            this.BindDeeds(ref civilizationInfo, empireIndex, eraIndex);
            this.BindEraStars(ref civilizationInfo, empireIndex, eraIndex);
            var fameFromDeedAndEraStar = this.otherRewardsFameValue + this.deedsFameValue + this.eraStarsFameValue;
            // otherRewardsFameValue is still zero at this point, so the subtraction removes only
            // deed and era star fame.
            this.otherRewardsFameValue = eraFame - fameFromDeedAndEraStar;
        }

        /// <summary>
        /// Returns every deed row to the pool and forgets the deed list; era star items stay
        /// allocated until Unload.
        /// </summary>
        public void Unbind()
        {
            for (int i = 0, iLength = this.currentDeedItems.Count; i < iLength; ++i)
            {
                this.currentDeedItems[i].Unbind();
                this.deedItemPool.ReleaseItem(this.currentDeedItems[i]);
            }
            this.currentDeedItems.Clear();

            this.currentDeedInfos.Clear();
        }

        public void StopEraFx()
        {
            for (int i = 0, iLength = this.currentEraStarItems.Length; i < iLength; ++i)
            {
                this.currentEraStarItems[i].StopFx();
            }
        }

        /// <summary>
        /// Loads the era star sample and table ahead of base.Load, then creates the deed pool,
        /// pre-creates seven era star items, hooks the animator events and hides the other-rewards
        /// group.
        /// </summary>
        protected override void Load()
        {
            this.eraStarItemSample.LoadIfNecessary();
            this.eraStarsTable.LoadIfNecessary();

            base.Load();

            this.deedItemPool.Load(this.deedsTable, this.deedSample, this.LoadDeedItem, this.UnloadDeedItem);
            ReserveEraStars(7);

            this.BindAnimationsEvents();

            this.otherFameRewardsGroup.VisibleSelf = false;
        }

        /// <summary>
        /// Undoes Load: it removes animator and era star item subscriptions, hides those items, and
        /// drops the array so that ReserveEraStars rebuilds it after the next Load.
        /// </summary>
        protected override void Unload()
        {
            this.UnbindAnimationEvents();

            int animatedFameEraItemCount = this.currentEraStarItems?.Length ?? 0;
            for (int i = 0; i < animatedFameEraItemCount; ++i)
            {
                this.currentEraStarItems[i].UnregisterEventTrigger(this.EraStarItem_TriggerEvent);
                this.currentEraStarItems[i].UITransform.VisibleSelf = false;
            }
            this.currentEraStarItems = null;

            this.deedItemPool.Unload();

            base.Unload();
        }

        /// <summary>
        /// Reuses rows already held for the first entries, takes new rows from the pool only beyond
        /// those, then releases any surplus. Going from five rows to three deeds, rows 0 to 2 are
        /// rebound, and rows 3 and 4 are unbound, released and removed with RemoveRange(3, 2).
        /// </summary>
        void BindDeeds(ref CivilizationInfo civilizationInfo, int empireIndex, int eraIndex)
        {
            this.deedsFameValue = FixedPoint.Zero;
            GetWonDeedsByEmpireAtEra(ref civilizationInfo, empireIndex, eraIndex);

            int count = this.currentDeedInfos.Length;
            int poolLength = this.currentDeedItems.Count;

            for (int i = 0; i < count; i++)
            {
                ref CompetitiveDeedInfo info = ref this.currentDeedInfos.Data[i];
                EndGameAvatarPresentationPanel_DeedItem item = null;
                if (i < poolLength)
                {
                    item = this.currentDeedItems[i];
                }
                else
                {
                    item = this.deedItemPool.GetOrCreateItem();
                    this.currentDeedItems.Add(item);
                }

                item.Bind(ref info);
                this.deedsFameValue += info.FameReward;
            }

            poolLength = this.currentDeedItems.Count;
            for (int i = count; i < poolLength; ++i)
            {
                EndGameAvatarPresentationPanel_DeedItem item = this.currentDeedItems[i];
                if (item != null)
                {
                    item.Unbind();
                    this.deedItemPool.ReleaseItem(item);
                }
            }
            this.currentDeedItems.RemoveRange(count, poolLength - count);

            this.deedsCountLabel.Text = count.ToString();
        }

        /// <summary>
        /// Pool load callback: rows start hidden until the animation or ResetAnimations shows them.
        /// </summary>
        void LoadDeedItem(EndGameAvatarPresentationPanel_DeedItem item)
        {
            item.UITransform.VisibleSelf = false;
            item.RegisterEventTrigger(this.DeedItem_TriggerEvent);
        }

        void UnloadDeedItem(EndGameAvatarPresentationPanel_DeedItem item)
        {
            item.UnregisterEventTrigger(this.DeedItem_TriggerEvent);
        }

        void LoadEraStarItem(EndGameAvatarPresentationPanel_EraStarItem item)
        {
            item.UITransform.VisibleSelf = false;
            item.RegisterEventTrigger(this.EraStarItem_TriggerEvent);
        }

        void UnloadEraStarItem(EndGameAvatarPresentationPanel_EraStarItem item)
        {
            item.UnregisterEventTrigger(this.EraStarItem_TriggerEvent);
        }

        /// <summary>
        /// Binds the era's stars from the era summary and adds up the fame of each bound star's
        /// unlocked levels. Entries with a negative PoolAllocationIndex are skipped and not
        /// counted.
        /// </summary>
        void BindEraStars(ref CivilizationInfo civilizationInfo, int empireIndex, int eraIndex)
        {
            GameplayOrientation empireOrientation = Mercury.UI.Utils.GameUtils.GetGameplayOrientation(civilizationInfo.EraSummariesByEraIndex[eraIndex].FactionDefinitionName);
            EraStarInfo[] eraStarInfo = civilizationInfo.EraSummariesByEraIndex[eraIndex].EraStarInfos;
            ref EraStarCatchupInfo eraStarCatchupInfo = ref civilizationInfo.EraSummariesByEraIndex[eraIndex].EraStarCatchupInfo;

            int eraStarsLength = eraStarInfo.Length;
            // When the summary holds no era stars, the empire's current era star data and catchup
            // info from the game snapshot are used in their place.
            if (eraStarsLength == 0)
            {
                // No era star was awarded during that age, we will bind current values instead.

                ref EmpireInfo info = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
                eraStarInfo = info.EraStarInfo.Data;
                eraStarsLength = info.EraStarInfo.Length;
                eraStarCatchupInfo = ref info.EraStarCatchupInfo;
            }

            this.ReserveEraStars(eraStarsLength);
            this.boundEraStarsCount = 0;
            for (int eraStarIdx = 0; eraStarIdx < eraStarsLength; ++eraStarIdx)
            {
                ref EraStarInfo info = ref eraStarInfo[eraStarIdx];
                if (info.PoolAllocationIndex < 0)
                {
                    continue;
                }

                // Adds the first Level entries of UnlockedRewards: Level 2 with rewards 5, 10 and
                // 20 adds 15.
                for (int i = 0, iLength = info.Level; i < iLength; ++i)
                {
                    this.eraStarsFameValue += info.UnlockedRewards[i];
                }
                // The item index follows the entry index, so ReserveEraStars above must have
                // provided at least eraStarsLength items.
                this.currentEraStarItems[eraStarIdx].Refresh(ref info, empireOrientation);
                ++this.boundEraStarsCount;
            }

            int amount = this.currentEraStarItems.Length;
            for (int eraStarIdx = this.boundEraStarsCount; eraStarIdx < amount; ++eraStarIdx)
            {
                this.currentEraStarItems[eraStarIdx].UITransform.VisibleSelf = false;
            }

            // The catchup star is used only when the scenario enables it and its level is above
            // zero; otherwise its item is hidden.
            this.hasCatchupEraStar = ScenarioUtils.IsEraStarCatchupEnabled && eraStarCatchupInfo.Level > 0;
            if (this.hasCatchupEraStar)
            {
                this.eraStarCatchupItem.Refresh(ref eraStarCatchupInfo);
            }
            else
            {
                this.eraStarCatchupItem.UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// Grows currentEraStarItems to at least wantedNumber and never shrinks it. It returns
        /// without change when enough items exist or when the table or sample is missing.
        /// </summary>
        void ReserveEraStars(int wantedNumber)
        {
            int animatedFameEraItemCount = this.currentEraStarItems?.Length ?? 0;
            if (wantedNumber <= animatedFameEraItemCount)
            {
                return;
            }
            else if (this.eraStarsTable == null || this.eraStarsTable.UITransform == null)
            {
                return;
            }
            else if (this.eraStarItemSample == null)
            {
                return;
            }

            // ReserveChildren clones the sample under the table, named with the "Item" prefix, up
            // to wantedNumber children.
            this.eraStarsTable.UITransform.ReserveChildren(
                reserveAmount: wantedNumber,
                originalTransform: this.eraStarItemSample.transform,
                prefix: "Item"
            );

            // Fetches the array again so it includes the new clones. Only items from the old count
            // onward are subscribed and hidden, so earlier ones are not subscribed twice.
            this.currentEraStarItems = this.eraStarsTable.GetComponentsInChildren<EndGameAvatarPresentationPanel_EraStarItem>();

            for (int i = animatedFameEraItemCount; i < wantedNumber; ++i)
            {
                this.currentEraStarItems[i].RegisterEventTrigger(this.EraStarItem_TriggerEvent);
                this.currentEraStarItems[i].UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// Collects the deeds the empire won during the era, within the half-open turn range from
        /// start up to but excluding end. The end is the next era's starting turn when the empire
        /// has already moved past this era, and the current turn otherwise. An era starting at turn
        /// 40, with the next one at 75, keeps deeds won on turns 40 through 74.
        /// </summary>
        void GetWonDeedsByEmpireAtEra(ref CivilizationInfo civilizationInfo, int empireIndex, int eraIndex)
        {
            this.currentDeedInfos.Clear();
            ref readonly CompetitiveDeedInfo[] deedInfos = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data;
            int startingTurn = civilizationInfo.EraSummariesByEraIndex[eraIndex].StartingTurn;
            int endingTurn = eraIndex < Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].EraIndex ? civilizationInfo.EraSummariesByEraIndex[eraIndex + 1].StartingTurn : Snapshots.GameSnapshot.PresentationData.CurrentTurn;

            int deedInfosLength = Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Length;

            for (int i = 0; i < deedInfosLength; ++i)
            {
                ref CompetitiveDeedInfo info = ref deedInfos[i];

                int winningTurn = info.FindWinningTurn(empireIndex);
                if (winningTurn >= startingTurn && winningTurn < endingTurn)
                {
                    this.currentDeedInfos.Add(ref info);
                }
            }
        }
        #endregion
    }
}
