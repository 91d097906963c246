/*
 * Drives the Relations tab for the minor faction under the settlement cursor, rebuilding the
 * display from the minor patronage snapshot. OnPresentationStarted must run first: it waits for
 * empire names, creates one concurrent gauge per major empire and subscribes to snapshot changes.
 * Refresh then rebinds the level chart and the gauge maxima only when the patronage definition
 * changes, and redraws levels, ranked gauges and action buttons every time. Gauges are drawn in
 * rank order, and when there are too many patrons, runs of them are folded into "better" and
 * "worse" count labels around the local empire. OnPresentationShuttingDown undoes the binding and
 * resets the cached definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// Contents for the 'Relations' tab of the <see cref="MinorFactionSelectionPanel"/>
    /// </summary>
    public class MinorFactionRelationsPanel : UIShowable
    {
        #region Constants

        /// <summary>
        /// Number of level items pooled up front when the presentation starts; the chart can still
        /// grow past this through GetOrCreateItem.
        /// </summary>
        private const int NumberOfLevelsToReserve = 4;
        /// <summary>
        /// Extra children reserved in the gauge group on top of one gauge per major empire.
        /// </summary>
        private const int NumberOfNonGaugeItems = 3;
        private const string KeyOtherEmpiresCount = "%PatronageGaugeOtherEmpireCount";
        private const string KeyPatronsRankingTitle = "%PatronagePatronsRanking";

        #endregion

        #region Fields

        /// <summary>
        /// Level items currently bound to the chart, in the same order as the definition's
        /// OrderedPatronageLevels, so index i is level i.
        /// </summary>
        private List<MinorFactionRelationsPanel_PatronageLevelItem> levelItemsList = new List<MinorFactionRelationsPanel_PatronageLevelItem>();

        [NonSerialized]
        private Tooltips.TitleAndDescription otherEmpiresTooltipTarget = new Tooltips.TitleAndDescription();

        [NonSerialized]
        private StaticString currentPatronageDefinition = StaticString.Empty;

        [SerializeField]
        private UILabel messageLabel;

        [SerializeField]
        private UITransform contentGroup;

        [Header("Chart")]
        [SerializeField]
        private UITable1D levelsGroup;

        [SerializeField]
        private MinorFactionRelationsPanel_PatronageLevelItem levelItemSample;

        private Pool<MinorFactionRelationsPanel_PatronageLevelItem> levelItemsPool;

        [SerializeField]
        private UITable1D gaugesGroup;

        [SerializeField]
        private MinorFactionRelationsPanel_ConcurrentGaugeItem gaugeItemSample;

        [SerializeField]
        private MinorFactionRelationsPanel_LocalEmpireGaugeItem localEmpireGaugeItem;

        [SerializeField]
        private UILabel betterEmpiresLabel;

        [SerializeField]
        private UITooltip betterEmpiresTooltip;

        [SerializeField]
        private UILabel worseEmpiresLabel;

        [SerializeField]
        private UITooltip worseEmpiresTooltip;

        [Header("Gauges")]
        [SerializeField]
        private int maxGaugeCount = 7;

        [NonSerialized]
        private MinorFactionRelationsPanel_ConcurrentGaugeItem[] gaugesPerEmpireIndex;

        [Header("Buttons")]
        [SerializeField]
        private MinorFactionRelationsPanel_Button praiseButton;

        [SerializeField]
        private MinorFactionRelationsPanel_Button bribeButton;

        [SerializeField]
        private MinorFactionRelationsPanel_Button assimilateButton;

        #endregion

        #region UIShowable

        /// <summary>
        /// Runs as a coroutine and yields every frame until the empire name snapshot has refreshed,
        /// because binding a gauge reads the empire's name and color.
        /// </summary>
        public IEnumerator OnPresentationStarted()
        {
            while (!Snapshots.EmpireNameSnapshot.HasBeenRefreshedSinceStarted)
            {
                yield return null;
            }

            int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;

            // Bind pool items based on definition that says how many items we might need at once
            this.gaugesGroup.UITransform.ReserveChildren(numberOfMajorEmpires + NumberOfNonGaugeItems, this.gaugeItemSample.transform, "Item");

            // Bind all possible indexes to an item gauge and hide them
            this.gaugesPerEmpireIndex = this.gaugesGroup.GetComponentsInChildren<MinorFactionRelationsPanel_ConcurrentGaugeItem>();
            // Trims the found children to exactly one per major empire, so that array index and
            // empire index line up.
            Array.Resize(ref this.gaugesPerEmpireIndex, numberOfMajorEmpires);
            for (int empireIndex = 0; empireIndex < numberOfMajorEmpires; empireIndex++)
            {
                this.gaugesPerEmpireIndex[empireIndex].BindEmpire(empireIndex);
                this.gaugesPerEmpireIndex[empireIndex].UITransform.VisibleSelf = false;
            }

            // Bind patronage definition based chart items
            this.levelItemsPool.ReserveItems(MinorFactionRelationsPanel.NumberOfLevelsToReserve);

            // Listen to any update on the main snapshot object
            Snapshots.MinorPatronageSnapshot.PresentationDataChanged += this.MinorPatronageSnapshot_PresentationDataChanged;
        }

        /// <summary>
        /// Unsubscribes before unbinding, so a late snapshot event cannot refresh gauges that are
        /// being torn down; this is safe to call even if the gauge array was never built.
        /// </summary>
        public void OnPresentationShuttingDown()
        {
            Snapshots.MinorPatronageSnapshot.PresentationDataChanged -= this.MinorPatronageSnapshot_PresentationDataChanged;

            int numberOfGaugesPerEmpireIndex = this.gaugesPerEmpireIndex?.Length ?? 0;
            for (int i = 0; i < numberOfGaugesPerEmpireIndex; i++)
            {
                this.gaugesPerEmpireIndex[i]?.Unbind();
            }

            if (this.gaugesPerEmpireIndex != null)
            {
                Array.Clear(this.gaugesPerEmpireIndex, 0, numberOfGaugesPerEmpireIndex);
            }

            // Also resets currentPatronageDefinition, forcing a full rebind on the next Refresh
            // after a restart.
            this.UnbindPatronageLevels();
        }

        /// <summary>
        /// Shows a failure message instead of content unless the cursor settlement is colonized,
        /// then returns early until the patronage snapshot has data.
        /// </summary>
        public void Refresh()
        {
            // Local consts
            const UIFailureFlags UI_FAILURE_CATEGORY_MINOR_FACTION = UIFailureFlags.MinorFaction;

            // Localization failures
            UIFailureFlags failures = 0;

            SettlementStatuses settlementStatus = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementStatus;
            if (settlementStatus != SettlementStatuses.Colonized)
            {
                failures |= UI_FAILURE_CATEGORY_MINOR_FACTION;
            }

            if (failures != 0)
            {
                this.messageLabel.UITransform.VisibleSelf = true;
                // The accumulated flags are turned into a localized failure text; at present only
                // the minor faction flag can be set.
                this.messageLabel.Text = failures.GenerateFailures().Translate(false);
                this.contentGroup.VisibleSelf = false;
                return;
            }
            else
            {
                this.messageLabel.UITransform.VisibleSelf = false;
                this.contentGroup.VisibleSelf = true;
            }

            if (!Snapshots.MinorPatronageSnapshot.HasBeenRefreshedSinceStarted)
            {
                // Everything else deals with MinorPatronageSnapshot which hasn't been set yet.
                // We'll have to wait for another call to Refresh.
                return;
            }

            var patronageData = Snapshots.MinorPatronageSnapshot.PresentationData;

            // Rebind all shared definitions every time said definition changes (expected to happen a couple time (~2 or 3) max per game session)
            if (patronageData.PatronageDefinition != this.currentPatronageDefinition)
            {
                // Cached before binding, so repeated refreshes with the same definition skip the
                // rebinding step.
                this.currentPatronageDefinition = patronageData.PatronageDefinition;

                // Patronage definition is a common source for both the chart and all gauge items
                var patronageDefinition = GameUtils.GetDefinition<PatronageDefinition>(this.currentPatronageDefinition);
                // Binding must come before the refresh calls below, because RefreshPatronageLevels
                // walks levelItemsList and gauges need the definition's maximum.
                this.BindPatronageLevels(patronageDefinition);
                this.BindGaugesDefinitions(patronageDefinition);
            }

            // Refreshing only reflects on what may change at this point : current level and applicable "known patrons"
            this.RefreshPatronageLevels(patronageData);
            this.RefreshGauges(patronageData);
            this.RefreshButtons(patronageData);
        }

        /// <summary>
        /// Refreshes on every show, since snapshot events received while hidden are ignored by the
        /// change handler.
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            this.Refresh();
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);
        }

        /// <summary>
        /// Child components are loaded before base.Load, and the level pool is loaded afterwards
        /// from the levels group and the sample item; Unload undoes these steps in reverse order.
        /// </summary>
        protected override void Load()
        {
            // Components
            this.levelItemSample.LoadIfNecessary();
            this.gaugeItemSample.LoadIfNecessary();
            this.praiseButton.LoadIfNecessary();
            this.bribeButton.LoadIfNecessary();
            this.assimilateButton.LoadIfNecessary();

            base.Load();

            // Pools : local object pooling of reusable components for performance
            this.levelItemsPool.Load(this.levelsGroup, this.levelItemSample);

            // Primary tooltip targets that may be displayed by this component, see also tooltipTarget at the gauge level
            this.betterEmpiresTooltip.Bind(TooltipUtils.TitleAndDescription, this.otherEmpiresTooltipTarget);
            // Both labels use the same target, so they show the same title, description and debug
            // text.
            this.worseEmpiresTooltip.Bind(TooltipUtils.TitleAndDescription, this.otherEmpiresTooltipTarget);

            // Buttons
            this.praiseButton.LeftClick += this.PraiseButton_LeftClick;
            this.bribeButton.LeftClick += this.BribeButton_LeftClick;
            this.assimilateButton.LeftClick += this.AssimilateButton_LeftClick;
        }

        protected override void Unload()
        {
            // Buttons
            this.praiseButton.LeftClick -= this.PraiseButton_LeftClick;
            this.bribeButton.LeftClick -= this.BribeButton_LeftClick;
            this.assimilateButton.LeftClick -= this.AssimilateButton_LeftClick;

            // Primary tooltip targets that may be displayed by this component, see also tooltipTarget at the gauge level
            this.otherEmpiresTooltipTarget.Clear();
            this.betterEmpiresTooltip.Unbind(true);
            this.worseEmpiresTooltip.Unbind(true);

            // Pools : local object pooling of reusable components for performance
            this.levelItemsPool.Unload();

            base.Unload();
        }

        #endregion

        #region Chart

        /// <summary>
        /// Reuses already bound items in place and pulls any extra ones from the pool. Each level's
        /// upper bound is the next level's unlock threshold, or MaximumPatronGauge for the last
        /// level. With thresholds 0, 25, 60 and a maximum of 100, the levels span 0–25, 25–60 and
        /// 60–100.
        /// </summary>
        private void BindPatronageLevels(PatronageDefinition patronageDefinition)
        {
            int numberOfPreviouslyActiveItems = this.levelItemsList.Count;
            int numberOfPatronageLevel = patronageDefinition.OrderedPatronageLevels.Length;
            for (int i = 0; i < numberOfPatronageLevel; i++)
            {
                MinorFactionRelationsPanel_PatronageLevelItem item;
                if (i < numberOfPreviouslyActiveItems)
                {
                    item = this.levelItemsList[i];
                }
                else
                {
                    item = this.levelItemsPool.GetOrCreateItem();
                    this.levelItemsList.Add(item);
                }

                FixedPoint gaugePointToUnlockNextLevel = i + 1 == numberOfPatronageLevel ? patronageDefinition.MaximumPatronGauge : patronageDefinition.OrderedPatronageLevels[i + 1].GaugePointToUnlock;
                item.Bind(ref patronageDefinition.OrderedPatronageLevels[i], gaugePointToUnlockNextLevel, patronageDefinition.MaximumPatronGauge);

                // Re-arrange the chart
                this.levelsGroup.ArrangeChildren();
            }

            // Cleanup unused items (level down!)
            if (numberOfPreviouslyActiveItems > numberOfPatronageLevel)
            {
                // Happens when the new definition has fewer levels than the old one; the surplus
                // items are unbound and returned to the pool.
                this.ReleasePatronageLevelItems(numberOfPatronageLevel);
            }
        }

        private void UnbindPatronageLevels()
        {
            this.ReleasePatronageLevelItems(0);

            this.currentPatronageDefinition = StaticString.Empty;
        }

        private void RefreshPatronageLevels(MinorPatronageSnapshot.Data patronageData)
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            int currentPatronageGaugeLevel = patronageData.RelationWithMajors[localEmpireIndex].GaugeLevel;

            int numberOfActiveItems = this.levelItemsList.Count;
            for (int i = 0; i < numberOfActiveItems; i++)
            {
                // The flag is true only for items above the local empire's gauge level; for
                // example, at level 1, items 0 and 1 get false and items 2 and 3 get true.
                this.levelItemsList[i].Refresh(currentPatronageGaugeLevel < i, localEmpireIndex, patronageData);
            }
        }

        #endregion

        #region Patron gauges

        /// <summary>
        /// UpdateGaugesData must run first, because it produces the patron count and local rank
        /// that decide what is visible.
        /// </summary>
        private void RefreshGauges(MinorPatronageSnapshot.Data patronageData)
        {
            // Get data
            this.UpdateGaugesData(patronageData, out int patronsCount, out int localEmpireRank);

            // Update display
            this.UpdateGaugesVisibility(patronageData, patronsCount, localEmpireRank);
        }

        private void BindGaugesDefinitions(PatronageDefinition patronageDefinition)
        {
            // Local has to exist
            this.localEmpireGaugeItem.BindPatronageDefinition(patronageDefinition);

            // Try to find others
            int numberOfMajorEmpires = this.gaugesPerEmpireIndex.Length;
            // Gauges of all empires get the definition, whether or not they are currently shown,
            // so a gauge that appears later already has the right maximum.
            for (int i = 0; i < numberOfMajorEmpires; i++)
            {
                // Any gauge might be unbound all the time
                this.gaugesPerEmpireIndex[i].BindPatronageDefinition(patronageDefinition);
            }
        }

        /// <summary>
        /// Walks RankedMajorEmpirePatron from its last entry to its first, so rankIndex 0 is the
        /// last array entry. Empires whose stock and net are both zero or below are hidden and not
        /// counted. Each counted empire is refreshed with its rank and appended to the debug
        /// tooltip text. localEmpireRank stays -1 if the local empire is not in the ranking.
        /// </summary>
        private void UpdateGaugesData(MinorPatronageSnapshot.Data patronageData, out int patronsCount, out int localEmpireRank)
        {
            patronsCount = 0;
            localEmpireRank = -1;
            GameUtils.StringBuilder.Clear();

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            int numberOfEmpireRanked = patronageData.RankedMajorEmpirePatron.Length;
            for (int rankIndex = 0; rankIndex < numberOfEmpireRanked; rankIndex++) // index zero -> 0%
            {
                // Inverse loop, start with the last rank since it has 100% (asc)
                int orderedRankIndex = numberOfEmpireRanked - 1 - rankIndex;
                // Who's the empire ranked by that value?
                int empireRankedIndex = patronageData.RankedMajorEmpirePatron[orderedRankIndex];
                ref PatronageRelationWithMajor relation = ref patronageData.RelationWithMajors[empireRankedIndex];

                // Find gauge item (Local VS Other)
                MinorFactionRelationsPanel_AbstractGaugeItem gaugeItem;
                if (empireRankedIndex == localEmpireIndex)
                {
                    gaugeItem = this.localEmpireGaugeItem;
                    // The local empire has its own dedicated item, so its slot in the per-empire
                    // array is hidden to avoid drawing it twice.
                    this.gaugesPerEmpireIndex[empireRankedIndex].UITransform.VisibleSelf = false;

                    // This is a special case : need to bind the gauge everytime because it is unique
                    gaugeItem.BindEmpire(localEmpireIndex);
                    // Recorded before the patron check, so the local rank is known even when the
                    // local empire has no patronage.
                    localEmpireRank = rankIndex;
                }
                else
                {
                    gaugeItem = this.gaugesPerEmpireIndex[empireRankedIndex];
                }

                // Display or not
                if (relation.PatronageStock <= FixedPoint.Zero && relation.PatronageNet <= FixedPoint.Zero)
                {
                    gaugeItem.UITransform.VisibleSelf = false;
                }
                else
                {
                    patronsCount += 1;
                    gaugeItem.Refresh(ref relation, rankIndex);

                    // Tooltip for unique item (the other has a tooltip)
                    GameUtils.StringBuilder.AppendLine(string.Format("Rank {0} : <b>{1}</b>", rankIndex + 1, GameUtils.GetEmpireName(empireRankedIndex)))
                        .AppendLine($"Relation score = {relation.PatronageStock.Format()} (+{relation.PatronageNet.Format()})");
                }
            }

            // Tooltip for group (*always updated since it displays Rank as well)
            otherEmpiresTooltipTarget.DebugInfo = TextUtils.DebugInfoText(GameUtils.StringBuilder.ToString());
        }

        /// <summary>
        /// Places visible items by sibling index in rank order. When patrons exceed maxGaugeCount,
        /// rank 0, the local empire and its immediate neighbours stay visible, and the rest are
        /// folded into count labels. Example with 10 patrons, a maximum of 7 and local rank 5:
        /// ranks 1–3 are hidden and the better label reading 3 goes before rank 4; ranks 7–9 are
        /// hidden and the worse label reading 3 goes last.
        /// </summary>
        private void UpdateGaugesVisibility(MinorPatronageSnapshot.Data patronageData, int patronsCount, int localEmpireRank)
        {
            int numberOfHiddenBeforeLocalEmpire = 0;
            int numberOfHiddenAfterLocalEmpire = 0;
            int currentSiblingIndex = 0;
            int numberOfMajorEmpires = this.gaugesPerEmpireIndex.Length;
            for (int currentRank = 0; currentRank < patronsCount; currentRank++)
            {
                // Inverse loop because the rank order and sibling order must match in the end (not the other way around) ; remember : RankIndex = OrderedRankIndex
                // See debug text ("Rank {0}" VS gaugeItem)
                int orderedRankIndex = numberOfMajorEmpires - 1 - currentRank;
                if (currentRank == localEmpireRank)
                {
                    // Force the local first by index.
                    this.localEmpireGaugeItem.UITransform.VisibleSelf = true;
                    this.localEmpireGaugeItem.transform.SetSiblingIndex(currentSiblingIndex);
                    currentSiblingIndex += 1;
                }
                else
                {
                    int otherEmpireIndex = patronageData.RankedMajorEmpirePatron[orderedRankIndex];
                    if (patronsCount > this.maxGaugeCount && currentRank > 0) // Always display 1st rank empire
                    {
                        // The better label is inserted just before the rank directly above the
                        // local empire, and only when it stands for more than one empire.
                        if (currentRank == localEmpireRank - 1 && numberOfHiddenBeforeLocalEmpire > 1)
                        {
                            this.betterEmpiresLabel.Text = TextUtils.Localize(KeyOtherEmpiresCount, numberOfHiddenBeforeLocalEmpire);
                            this.betterEmpiresLabel.transform.SetSiblingIndex(currentSiblingIndex);
                            currentSiblingIndex += 1;
                        }

                        // while testing, remove checks on either side to show everything.
                        if (currentRank < localEmpireRank - 1)
                        {
                            numberOfHiddenBeforeLocalEmpire += 1;

                            // Only true for rank 1 when the local rank is 3, because it would be
                            // the only empire hidden; a label for one empire is not worth showing,
                            // so the gauge stays visible.
                            if (currentRank == localEmpireRank - 2 && numberOfHiddenBeforeLocalEmpire <= 1)
                            {
                                // This one would be lonely if hidden, so show it
                            }
                            else
                            {
                                // "Empires with better ranking"
                                this.gaugesPerEmpireIndex[otherEmpireIndex].UITransform.VisibleSelf = false;
                                continue;
                            }
                        }
                        else if (currentRank > localEmpireRank + 1)
                        {
                            numberOfHiddenAfterLocalEmpire += 1;

                            // Same rule after the local empire: if only the last patron would be
                            // hidden, it is shown instead.
                            if (currentRank == localEmpireRank + 2 && currentRank == patronsCount - 1)
                            {
                                // This would be the only one hidden, don't hide.
                            }
                            else
                            {
                                // "Empires with worse ranking"
                                this.gaugesPerEmpireIndex[otherEmpireIndex].UITransform.VisibleSelf = false;
                                continue;
                            }
                        }
                    }

                    this.gaugesPerEmpireIndex[otherEmpireIndex].UITransform.VisibleSelf = true;
                    this.gaugesPerEmpireIndex[otherEmpireIndex].transform.SetSiblingIndex(currentSiblingIndex);
                    currentSiblingIndex += 1;
                }
            }

            if (numberOfHiddenAfterLocalEmpire > 1)
            {
                this.worseEmpiresLabel.Text = TextUtils.Localize(KeyOtherEmpiresCount, numberOfHiddenAfterLocalEmpire);
                this.worseEmpiresLabel.transform.SetSiblingIndex(currentSiblingIndex);
                currentSiblingIndex += 1;
            }

            // Labels are hidden whenever they would stand for one empire or none, which also
            // clears a label placed on an earlier refresh.
            this.betterEmpiresLabel.UITransform.VisibleSelf = numberOfHiddenBeforeLocalEmpire > 1;
            this.worseEmpiresLabel.UITransform.VisibleSelf = numberOfHiddenAfterLocalEmpire > 1;
        }

        #endregion

        #region Permanent buttons

        private void RefreshButtons(MinorPatronageSnapshot.Data patronageData)
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            ref PatronageRelationWithMajor patronageRelationWithLocal = ref patronageData.RelationWithMajors[localEmpireIndex];
            // Compares exact zeros, unlike UpdateGaugesData, which treats anything at or below
            // zero as no patronage.
            bool isNotPatroned = patronageRelationWithLocal.PatronageStock == FixedPoint.Zero && patronageRelationWithLocal.PatronageNet == FixedPoint.Zero;

            // With no patronage, the same two buttons show the first-time patron actions instead
            // of praise and bribe.
            this.praiseButton.Bind(isNotPatroned ? UIMinorFactionActionType.FreePatron : UIMinorFactionActionType.Praise, UIResourceType.Influence, patronageData.PraiseCost, patronageData.PraiseFailureFlags);
            this.bribeButton.Bind(isNotPatroned ? UIMinorFactionActionType.Patron : UIMinorFactionActionType.Bribe, UIResourceType.DiplomaticCurrency, patronageData.BribeCost, patronageData.BribeFailureFlags);

            UIResourceType uiResource = UIResourceType.None;
            // Maps the definition's currency to a display resource; any other currency leaves
            // None, which hides the button below.
            switch (patronageData.AssimilationCurrency)
            {
                case PatronageDefinition.PatronizeCurrency.DiplomaticCurrency:
                    uiResource = UIResourceType.DiplomaticCurrency;
                    break;
                case PatronageDefinition.PatronizeCurrency.Influence:
                    uiResource = UIResourceType.Influence;
                    break;
            }

            if (uiResource != UIResourceType.None)
            {
                this.assimilateButton.Bind(UIMinorFactionActionType.Assimilate, uiResource, patronageData.AssimilationCost, patronageData.AssimilationFailureFlags);
            }
            else
            {
                Diagnostics.LogError($"[MinorFactionScreen] Unable to convert UIResourceType '{uiResource}' to a PatronizeCurrency for AssimilationButton.");
                this.assimilateButton.UITransform.VisibleSelf = false;
            }
        }

        #endregion

        #region Pooling

        /// <summary>
        /// Releases every bound item from startingIndex on and shrinks the list to match; passing 0
        /// empties the chart.
        /// </summary>
        private void ReleasePatronageLevelItems(int startingIndex)
        {
            // Still has other (now unused) items. Release them.
            int numberOfActiveItems = this.levelItemsList.Count;
            if (startingIndex >= numberOfActiveItems)
            {
                return;
            }

            for (int i = startingIndex; i < numberOfActiveItems; i++)
            {
                this.levelItemsList[i].Unbind();
                this.levelItemsPool.ReleaseItem(this.levelItemsList[i]);
            }

            // Items are removed only after the loop, so that indices stay valid while it runs.
            this.levelItemsList.RemoveRange(startingIndex, numberOfActiveItems - startingIndex);
        }

        #endregion

        #region Events

        /// <summary>
        /// Events that arrive while hidden are dropped, since OnBeginShow refreshes anyway.
        /// </summary>
        private void MinorPatronageSnapshot_PresentationDataChanged()
        {
            // No if is exact because snapshot events might be re-ordered or just delayed (eg: MP)
            if (!this.Shown)
            {
                return;
            }

            this.Refresh();
        }

        /// <summary>
        /// Posts a patronize order paid in Influence for the minor empire under the settlement
        /// cursor, the same resource the praise button displays.
        /// </summary>
        private void PraiseButton_LeftClick()
        {
            var patronizeOrder = new OrderPatronizeMinorEmpire()
            {
                MinorEmpireIndex = (byte)Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex,
                Currency = PatronageDefinition.PatronizeCurrency.Influence
            };
            SandboxManager.PostOrder(patronizeOrder);
        }

        /// <summary>
        /// Same order as praise but paid in diplomatic currency, matching the bribe button.
        /// </summary>
        private void BribeButton_LeftClick()
        {
            Cyrotor.Mercury.Interop.Order order = new OrderPatronizeMinorEmpire()
            {
                MinorEmpireIndex = (byte)Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex,
                Currency = PatronageDefinition.PatronizeCurrency.DiplomaticCurrency
            };
            SandboxManager.PostOrder(order);
        }

        private void AssimilateButton_LeftClick()
        {
            // Grab the snapshot for the data we need because more time might have passed since the last UI refresh.
            var order = new OrderAssimilateMinorEmpire
            {
                MinorEmpireIndex = (byte)Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex
            };
            SandboxManager.PostOrder(order);
        }

        #endregion
    }
}
