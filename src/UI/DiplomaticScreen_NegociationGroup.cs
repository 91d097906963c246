/*
 * Fills the top strip of the diplomacy screen for the empire picked by the diplomatic cursor:
 * relation state, both morale gauges, the AI attitude, cultural proximity, local money and the
 * four mode tabs. PostLoad binds the tabs to a switch callback and PreUnload unbinds them. Load
 * binds each tooltip once to a private target object kept in a field. Refresh then rewrites those
 * targets and the labels from the game, diplomatic and cursor snapshots, so the tooltips show new
 * values without being bound again. RefreshBlips re-evaluates only the AI attitude notification
 * blip, using the same visibility test as Refresh.
 */
using System;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;

    /// <summary>
    /// Most widgets are assigned in the inspector; the four tooltip targets below are plain objects
    /// that live as long as the component.
    /// </summary>
    public class DiplomaticScreen_NegociationGroup : UIComponent
    {
        [Header("State")] [SerializeField]
        private UILabel stateLabel;

        [SerializeField] private UITooltip stateTooltip;

        [SerializeField] private StyleAdditionalTagListeners stateTagsListeners;

        [Header("Morales")] [SerializeField] private DiplomaticScreen_MoralGauge myMoral;

        [SerializeField] private DiplomaticScreen_MoralGauge theirMoral;

        [Header("AI Behaviour State")] [SerializeField]
        private UITransform theirAIBehaviourStateGroup;

        [SerializeField] private UILabel theirAIBehaviourStateLabel;

        [SerializeField] private DiplomaticNotificationBlip theirAIBehaviourStateNotificationBlip;

        [SerializeField] private UITooltip theirAIBehaviourStateTooltip;
        [SerializeField] private UITooltip theirAIBehaviourStateAvatarTooltip;

        [Header("Cultural Proximity")] [SerializeField]
        private UITransform culturalProximityGroup;

        [SerializeField] private UILabel culturalProximityTitle;
        [SerializeField] private UILabel culturalProximityField;
        [SerializeField] private UITooltip culturalProximityTooltip;

        [Header("My Money")] [SerializeField] private UILabel myMoneyStock;

        [SerializeField] private UILabel myMoneyNet;

        [SerializeField] private UITooltip myMoneyTooltip;

        [Header("Tabs")] [SerializeField] private DiplomaticScreen_TabItem relationsTab;
        [SerializeField] private DiplomaticScreen_TabItem tradeTab;
        [SerializeField] private DiplomaticScreen_TabItem treatiesTab;

        [SerializeField] private DiplomaticScreen_TabItem crisisTab;

        /// <summary>
        /// Each target is created once and bound in Load; Refresh only changes its fields, so the
        /// bound tooltip reads the latest values.
        /// </summary>
        [NonSerialized] private DiplomaticStateTooltipTarget stateTooltipTarget = new DiplomaticStateTooltipTarget();

        [NonSerialized]
        private AIBehaviourStateTooltipTarget theirAIBehaviourStateTooltipTarget =
            new AIBehaviourStateTooltipTarget();

        [NonSerialized] private CulturalProximityTooltipTarget culturalProximityTooltipTarget =
            new CulturalProximityTooltipTarget();

        [NonSerialized] private MoneyTooltipTarget myMoneyTooltipTarget = new MoneyTooltipTarget();


        /// <summary>
        /// Gives each tab its fixed mode and the shared switch callback; PreUnload undoes this for
        /// the same four tabs.
        /// </summary>
        public void PostLoad(Action<DiplomaticScreenMode> onTabSwitch)
        {
            relationsTab.Bind(DiplomaticScreenMode.Relations, onTabSwitch);
            tradeTab.Bind(DiplomaticScreenMode.Trade, onTabSwitch);
            treatiesTab.Bind(DiplomaticScreenMode.Treaties, onTabSwitch);
            crisisTab.Bind(DiplomaticScreenMode.Crisis, onTabSwitch);
        }

        public void PreUnload()
        {
            relationsTab.Unbind();
            tradeTab.Unbind();
            treatiesTab.Unbind();
            crisisTab.Unbind();
        }

        /// <summary>
        /// Exactly one of the four tabs is marked current for Relations, Trade, Treaties or Crisis;
        /// any other mode, such as None, leaves all four unmarked.
        /// </summary>
        public void SetCurrentMode(DiplomaticScreenMode currentMode)
        {
            // WarResolution has no tab of its own here, so it is logged and shown on the Crisis
            // tab instead.
            if (currentMode == DiplomaticScreenMode.WarResolution)
            {
                Diagnostics.LogError($"DiplomaticScreenMode {currentMode} is not valid.");
                currentMode = DiplomaticScreenMode.Crisis;
            }

            relationsTab.SetState(currentMode == DiplomaticScreenMode.Relations);
            tradeTab.SetState(currentMode == DiplomaticScreenMode.Trade);
            treatiesTab.SetState(currentMode == DiplomaticScreenMode.Treaties);
            crisisTab.SetState(currentMode == DiplomaticScreenMode.Crisis);
        }

        /// <summary>
        /// Repeats the AI attitude visibility test from Refresh, so it can be called on its own
        /// when only notifications change.
        /// </summary>
        public void RefreshBlips(bool instant)
        {
            ref EmpireInfo otherEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots
                .DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex];
            ref var diplomaticRelationSummaryInfo =
                ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[
                    Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex];

            // The group appears only when the relation is fully known and the other empire is AI
            // controlled; the blip follows the same rule.
            theirAIBehaviourStateGroup.VisibleSelf = diplomaticRelationSummaryInfo.IsFullyKnown() &&
                                                     !otherEmpireInfo.IsControlledByHuman;
            if (theirAIBehaviourStateGroup.VisibleSelf)
            {
                // With no notifications controller the type falls back to None, so the blip still
                // refreshes, just empty.
                var diplomaticNotificationType = WindowsUtils.DiplomaticNotificationsController?
                    .GetNotificationType(DiplomaticScreenMode.None, otherEmpireInfo.EmpireIndex)
                                                 ?? DiplomaticNotificationType.None;

                // Only a medium severity warning is shown on this blip; every other type, higher
                // or lower, is passed on as None.
                if (diplomaticNotificationType == DiplomaticNotificationType.MediumSeverityWarning)
                {
                    theirAIBehaviourStateNotificationBlip?.Refresh(diplomaticNotificationType, instant);
                }
                else
                {
                    theirAIBehaviourStateNotificationBlip?.Refresh(DiplomaticNotificationType.None, instant);
                }
            }
            else
            {
                // The blip's null checks let the screen run without one assigned.
                theirAIBehaviourStateNotificationBlip?.Hide(instant);
            }
        }

        /// <summary>
        /// allPanels is handed on to RefreshTabs and must be indexed by DiplomaticScreenMode value.
        /// The two empires come from the game snapshot: the local one through
        /// LocalEmpireInfo.EmpireIndex and the other through the cursor's OtherEmpireIndex. The
        /// same OtherEmpireIndex also selects the relation summary.
        /// </summary>
        public void Refresh(IDiplomaticPanel[] allPanels, bool instant)
        {
            var myEmpireIndex =
                (int)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            ref EmpireInfo myEmpireInfo =
                ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[myEmpireIndex];
            ref EmpireInfo otherEmpireInfo =
                ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots
                    .DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex];

            ref var diplomaticRelationSummaryInfo =
                ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[
                    Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex];

            ref readonly var diplomaticRelationDetailInfo =
                ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;

            // Read once and shared by the AI attitude group and the cultural proximity group,
            // which are both hidden while the relation is only partly known.
            var isFullyKnown = diplomaticRelationSummaryInfo.IsFullyKnown();

            var diplomaticState = diplomaticRelationSummaryInfo.FeedbackedStateType;
            // When no UI mapper exists for the state, the label and tooltip title fall back to the
            // enum name and the description to error text.
            var mapper = DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticState);

            stateLabel.Text = mapper?.Title ?? diplomaticState.ToString();

            stateTooltipTarget.Title = mapper?.Title ?? diplomaticState.ToString();
            stateTooltipTarget.Description = mapper?.Description ?? TextUtils.ErrorText("Missing UIMapper");
            stateTooltipTarget.Agreements = diplomaticRelationDetailInfo.Agreements;

            // Tags are rebuilt from scratch on every refresh, so a War tag from an earlier refresh
            // is removed once the state changes. They are applied once, below, with the caller's
            // instant flag.
            stateTagsListeners.ClearTags(false, false);
            if (diplomaticRelationSummaryInfo.FeedbackedStateType == DiplomaticStateType.War)
            {
                stateTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.War, false, false);
            }

            stateTagsListeners.ApplyTags(instant);

            ref var localEmpireMoral =
                ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalEmpireMoral;
            ref var otherEmpireMoral =
                ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherEmpireMoral;
            // Each gauge gets its empire's morale from the cursor's relation details together with
            // that empire's info.
            myMoral.Refresh(ref localEmpireMoral, ref myEmpireInfo, instant);
            theirMoral.Refresh(ref otherEmpireMoral, ref otherEmpireInfo, instant);

            // The same rule as in RefreshBlips. When it fails, the tooltip target is cleared
            // instead of keeping data from the previously viewed empire.
            theirAIBehaviourStateGroup.VisibleSelf = isFullyKnown && !otherEmpireInfo.IsControlledByHuman;
            if (theirAIBehaviourStateGroup.VisibleSelf)
            {
                var aiBehaviourState = diplomaticRelationSummaryInfo.OtherCurrentAIBehaviourState;
                var aiAttitudeMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(aiBehaviourState);

                theirAIBehaviourStateLabel.Text = aiAttitudeMapper?.Title
                                                  ?? TextUtils.ErrorText(aiBehaviourState.ToString());

                // This is a localization key, not display text.
                theirAIBehaviourStateTooltipTarget.Title = "%DiplomaticAIAttitudeTooltipTitle";

                theirAIBehaviourStateTooltipTarget.BehaviourState = aiBehaviourState;
                theirAIBehaviourStateTooltipTarget.SuperiorityScore =
                    diplomaticRelationSummaryInfo.OtherAISuperiorityScore;
                theirAIBehaviourStateTooltipTarget.TrustTrend = diplomaticRelationSummaryInfo.OtherAIRelationTendency;

                // The entries are copied into the target's own buffer rather than referenced, so
                // the tooltip keeps a stable list until the next refresh.
                theirAIBehaviourStateTooltipTarget.CopyFeedbackEntries(diplomaticRelationSummaryInfo
                    .OtherFeedbackEntries);

                theirAIBehaviourStateTooltipTarget.UpdateDebugInfo(ref diplomaticRelationSummaryInfo);
            }
            else
            {
                theirAIBehaviourStateTooltipTarget.Clear();
            }

            // Fills the cultural proximity block only when the relation is fully known; otherwise
            // it just hides the group.
            RefreshCulturalProximity(ref myEmpireInfo, ref otherEmpireInfo, isFullyKnown);

            // The stock is formatted without a sign. The net value is formatted with a sign and as
            // a resource amount, so a loss shows as negative.
            myMoneyStock.Text = TextUtils.Localize("%ResourceMoneyStockFormat",
                FormatUtils.FormatAmount(myEmpireInfo.MoneyStock), false);
            myMoneyNet.Text = TextUtils.Localize("%ResourceMoneyNetFormat_NoMoneyIcon",
                FormatUtils.FormatAmount(myEmpireInfo.MoneyNet, showSign: true, formatForResource: true), false);

            // The tooltip gets the raw fixed-point values and the empire GUID, not the formatted
            // strings.
            myMoneyTooltipTarget.MoneyNet = myEmpireInfo.MoneyNet;
            myMoneyTooltipTarget.MoneyStock = myEmpireInfo.MoneyStock;
            myMoneyTooltipTarget.EmpireGUID = myEmpireInfo.SimulationEntityGuid;

            // Tabs are refreshed last, after all the summary widgets.
            RefreshTabs(allPanels, instant);
        }

        /// <summary>
        /// Checks in a fixed priority order: Relations, Trade, Treaties, then Crisis. The first
        /// interactive tab wins, and None comes back, with an error logged, if none is interactive.
        /// </summary>
        public DiplomaticScreenMode AnyInteractiveTab()
        {
            if (relationsTab.UITransform.InteractiveSelf)
            {
                return DiplomaticScreenMode.Relations;
            }

            if (tradeTab.UITransform.InteractiveSelf)
            {
                return DiplomaticScreenMode.Trade;
            }

            if (treatiesTab.UITransform.InteractiveSelf)
            {
                return DiplomaticScreenMode.Treaties;
            }

            if (crisisTab.UITransform.InteractiveSelf)
            {
                return DiplomaticScreenMode.Crisis;
            }

            Diagnostics.LogError("No Interactive tab");
            return DiplomaticScreenMode.None;
        }

        /// <summary>
        /// Modes without a tab, for example None or CrisisAlly, are logged and count as not
        /// interactive.
        /// </summary>
        public bool IsTabInteractive(DiplomaticScreenMode mode)
        {
            DiplomaticScreen_TabItem tab = null;
            switch (mode)
            {
                case DiplomaticScreenMode.Crisis:
                    tab = crisisTab;

                    break;
                case DiplomaticScreenMode.Relations:
                    tab = relationsTab;
                    break;
                case DiplomaticScreenMode.Trade:
                    tab = tradeTab;
                    break;
                case DiplomaticScreenMode.Treaties:
                    tab = treatiesTab;
                    break;
                default:
                    Diagnostics.LogError($"DiplomaticScreenMode {mode} has no tab");
                    break;
            }

            return tab is not null && tab.UITransform.InteractiveSelf;
        }

        /// <summary>
        /// The labels and tabs are loaded before base.Load, so their sizes are ready for the margin
        /// computed below.
        /// </summary>
        protected override void Load()
        {
            culturalProximityTitle.LoadIfNecessary();
            culturalProximityField.LoadIfNecessary();

            relationsTab.LoadIfNecessary();
            tradeTab.LoadIfNecessary();
            treatiesTab.LoadIfNecessary();
            crisisTab.LoadIfNecessary();

            base.Load();

            // Moves the proximity value to the right of the title by the title's measured width,
            // so the two labels sit on one line without overlapping.
            culturalProximityField.Margins =
                culturalProximityField.Margins.SetLeft(culturalProximityTitle.TextWidthWithMargins);

            culturalProximityTooltipTarget.Title = "%CulturalProximityTitle";
            // These bindings pass the same target instances that Refresh later fills in.
            culturalProximityTooltip.Bind(culturalProximityTooltipTarget, null);

            myMoneyTooltip.Bind(myMoneyTooltipTarget, "MoneyNet");
            stateTooltip.Bind(stateTooltipTarget, null);

            // The attitude label and the avatar share one target, so both tooltips always show the
            // same attitude data.
            theirAIBehaviourStateTooltip.Bind(TooltipUtils.DiplomaticAIAttitude, theirAIBehaviourStateTooltipTarget, null);
            theirAIBehaviourStateAvatarTooltip.Bind(TooltipUtils.DiplomaticAIAttitude,
                theirAIBehaviourStateTooltipTarget, null);

            stateTagsListeners.Reload();
        }

        /// <summary>
        /// Unbinds every tooltip bound in Load and clears the cultural proximity target before the
        /// base unload.
        /// </summary>
        protected override void Unload()
        {
            stateTagsListeners.Unload();

            culturalProximityTooltip.Unbind(true);
            culturalProximityTooltipTarget.Clear();

            myMoneyTooltip.Unbind(true);
            stateTooltip.Unbind(true);

            theirAIBehaviourStateTooltip.Unbind(true);
            theirAIBehaviourStateAvatarTooltip.Unbind(true);

            base.Unload();
        }

        /// <summary>
        /// allPanels[(int)mode] assumes the array is ordered by the mode enum values. Each tab gets
        /// its panel and the shared relation summary by ref.
        /// </summary>
        private void RefreshTabs(IDiplomaticPanel[] allPanels, bool instant)
        {
            var otherEmpireIndex =
                (int)Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;

            ref var diplomaticRelationSummaryInfo =
                ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[
                    otherEmpireIndex];

            // This test uses CurrentState, while the state label and War tag in Refresh use
            // FeedbackedStateType.
            bool isAtWarWithOtherEmpire = diplomaticRelationSummaryInfo.CurrentState == DiplomaticStateType.War;
            relationsTab.Refresh(allPanels[(int)DiplomaticScreenMode.Relations], ref diplomaticRelationSummaryInfo,
                instant);

            treatiesTab.Refresh(allPanels[(int)DiplomaticScreenMode.Treaties], ref diplomaticRelationSummaryInfo,
                instant);

            tradeTab.Refresh(allPanels[(int)DiplomaticScreenMode.Trade], ref diplomaticRelationSummaryInfo, instant);

            // At war, the Crisis tab is refreshed with CrisisAlly as its target mode; otherwise
            // with Crisis.
            crisisTab.Refresh(allPanels[(int)DiplomaticScreenMode.Crisis], ref diplomaticRelationSummaryInfo, instant,
                isAtWarWithOtherEmpire
                    ? DiplomaticScreenMode.CrisisAlly
                    : DiplomaticScreenMode.Crisis);
        }

        /// <summary>
        /// The caller passes isFullyKnown, and the tooltip data itself comes from the cursor
        /// snapshot.
        /// </summary>
        private void RefreshCulturalProximity(ref EmpireInfo localEmpireInfo, ref EmpireInfo otherEmpireInfo,
            bool isFullyKnown)
        {
            culturalProximityGroup.VisibleSelf = isFullyKnown;
            // Returning early leaves the tooltip target with its last values, but the hidden group
            // cannot show them.
            if (!isFullyKnown)
            {
                return;
            }

            ref readonly var culturalProximityInfo =
                ref Snapshots.DiplomaticCursorSnapshot.PresentationData.CulturalProximityInfo;

            var definitionName = culturalProximityInfo.CulturalProximityDefinitionName;
            string translatedName = null;
            // An unknown definition name still shows up, as error text made from the raw name.
            if (DataUtils.TryGetLocalizedTitle(definitionName, out translatedName))
            {
                culturalProximityField.Text = translatedName;
            }
            else
            {
                culturalProximityField.Text = TextUtils.ErrorText(definitionName.ToString());
            }

            culturalProximityTooltipTarget.CulturalProximityInfo = culturalProximityInfo;

            // The flag counts when either side holds it. Example: only the other empire has it, so
            // the orientation comes from their faction and the "Them" key is used.
            var iHaveExoticAbilityFlags = localEmpireInfo.ExoticAbilityFlags.HasFlag(ExoticAbilityFlags
                .CulturalProximityBoeingWithYou);
            var theyHaveExoticAbilityFlags = otherEmpireInfo.ExoticAbilityFlags.HasFlag(ExoticAbilityFlags
                .CulturalProximityBoeingWithYou);
            var hasExoticAbility = iHaveExoticAbilityFlags || theyHaveExoticAbilityFlags;

            if (hasExoticAbility)
            {
                // When both empires hold the flag, the local empire's faction decides the
                // orientation.
                culturalProximityTooltipTarget.GameplayOrientation = iHaveExoticAbilityFlags
                    ? GameUtils.GetGameplayOrientation(localEmpireInfo.CurrentFactionDefinitionName)
                    : GameUtils.GetGameplayOrientation(otherEmpireInfo.CurrentFactionDefinitionName);

                // Both flags lead to the "Both" key, only the local flag to "Me", and only the
                // other flag to "Them".
                var localizationKey = iHaveExoticAbilityFlags && theyHaveExoticAbilityFlags
                    ? "%GameplayOrientationHintAlwaysHasMaxCulturalProximityBoth"
                    : iHaveExoticAbilityFlags
                        ? "%GameplayOrientationHintAlwaysHasMaxCulturalProximityMe"
                        : "%GameplayOrientationHintAlwaysHasMaxCulturalProximityThem";
                var strBuilder = TextUtils.StartLocalize(localizationKey);

                // Parameters are added in order, local empire first and then the other. So the
                // "Both" key gets two names and the other keys get one.
                if (iHaveExoticAbilityFlags)
                {
                    strBuilder.AddParam(GameUtils.GetEmpireName((int)localEmpireInfo.EmpireIndex), false);
                }

                if (theyHaveExoticAbilityFlags)
                {
                    strBuilder.AddParam(GameUtils.GetEmpireName((int)otherEmpireInfo.EmpireIndex), false);
                }

                culturalProximityTooltipTarget.GameplayOrientationHint = strBuilder.Translate();
            }
            else
            {
                culturalProximityTooltipTarget.GameplayOrientation = GameplayOrientation.None;
            }
        }

        /// <summary>
        /// Each interface member forwards to a public field, so Refresh can write plain fields and
        /// the tooltip reads them through the interfaces.
        /// </summary>
        private class MoneyTooltipTarget :
            ITitleProvider,
            IMoneyProvider,
            IEmpireGUIDProvider
        {
            string ITitleProvider.Title => Title;
            public string Title = "%ResourceMoneyTitle";

            public FixedPoint MoneyStock;
            FixedPoint IMoneyProvider.MoneyStock => MoneyStock;

            public FixedPoint MoneyNet;
            FixedPoint IMoneyProvider.MoneyNet => MoneyNet;

            public SimulationEntityGUID EmpireGUID;
            SimulationEntityGUID IEmpireGUIDProvider.EmpireGUID => EmpireGUID;
        }

        private class DiplomaticStateTooltipTarget :
            ITitleProvider,
            IDescriptionProvider,
            IDiplomaticAgreementsProvider
        {
            public string Title;
            string ITitleProvider.Title => Title;

            public string Description;
            string IDescriptionProvider.Description => Description;

            public Agreements Agreements;

            /// <summary>
            /// Returned by ref, so the tooltip works on the stored field itself rather than on a
            /// copy taken from this getter.
            /// </summary>
            ref Agreements IDiplomaticAgreementsProvider.Agreements => ref Agreements;
        }

        /// <summary>
        /// The BehaviourState, SuperiorityScore and TrustTrend defaults match what Clear sets them
        /// back to.
        /// </summary>
        private class AIBehaviourStateTooltipTarget :
            ITitleProvider,
            IDebugInfoProvider,
            IDiplomaticAIAttitudeProvider
        {
            /// <summary>
            /// Limits the bitmask scan in UpdateDebugInfo to bits 0 through 23.
            /// </summary>
            private const int AIBehaviourStatesCount = 24;

            public string Title = string.Empty;
            string ITitleProvider.Title => Title;

            public string DebugInfo = string.Empty;
            string IDebugInfoProvider.DebugInfo => DebugInfo;

            public AIBehaviourState BehaviourState;
            AIBehaviourState IDiplomaticAIAttitudeProvider.BehaviourState => BehaviourState;

            public float SuperiorityScore = float.MinValue;
            float IDiplomaticAIAttitudeProvider.SuperiorityScore => SuperiorityScore;

            public RelationTendency TrustTrend = RelationTendency.Stable;
            RelationTendency IDiplomaticAIAttitudeProvider.TrustTrend => TrustTrend;

            /// <summary>
            /// The buffer only ever grows; feedbackEntriesLength, not the array length, tells how
            /// many entries are valid.
            /// </summary>
            private DiplomaticScoreModifierEntry[] feedbackEntries;
            private int feedbackEntriesLength;

            DiplomaticScoreModifierEntry[] IDiplomaticAIAttitudeProvider.FeedbackEntries => feedbackEntries;

            int IDiplomaticAIAttitudeProvider.FeedbackEntriesLength => feedbackEntriesLength;

            /// <summary>
            /// Example: a first call with 5 entries gives an array of 5. A later call with 3 keeps
            /// that array, overwrites the first 3 and sets the length to 3. A null value sets the
            /// length to 0 and keeps the buffer.
            /// </summary>
            public void CopyFeedbackEntries(DiplomaticScoreModifierEntry[] value)
            {
                int length = value == null ? 0 : value.Length;
                // Resizing a null reference creates a new array, so the first call allocates even
                // for zero entries.
                if (feedbackEntries == null || feedbackEntries.Length < length)
                {
                    Array.Resize(ref feedbackEntries, length);
                }

                if (value != null)
                {
                    Array.Copy(value, feedbackEntries, length);
                }

                feedbackEntriesLength = length;
            }

            /// <summary>
            /// Builds text with the shared GameUtils.StringBuilder, so it is cleared first and its
            /// content turned into a string before the method returns.
            /// </summary>
            public void UpdateDebugInfo(ref DiplomaticRelationSummaryInfo relationSummaryInfo)
            {
                GameUtils.StringBuilder.Clear();

                // Example: current turn 12 with a change date of 9 gives "(3 [Turn])".
                var turnsSinceLastStateChange = Snapshots.GameSnapshot.PresentationData.CurrentTurn -
                                                relationSummaryInfo.OtherAIBehaviourStateChangeDate;
                GameUtils.StringBuilder.AppendLine(
                    $"Previous state = {relationSummaryInfo.OtherPreviousAIBehaviourState} ({turnsSinceLastStateChange} [Turn])");

                // Zero means no possible future states, so that section is left out entirely.
                if (relationSummaryInfo.OtherAITransitioningStates > 0)
                {
                    GameUtils.StringBuilder.AppendLine();
                    GameUtils.StringBuilder.Append("Possible future states: ");

                    bool isFirstElement = true;
                    for (int i = 0; i < AIBehaviourStatesCount; i++)
                    {
                        // Each set bit i names state i. Example: a mask of 5 (bits 0 and 2)
                        // appends state 0, a comma, then state 2.
                        if ((relationSummaryInfo.OtherAITransitioningStates & (1 << i)) > 0)
                        {
                            if (isFirstElement)
                            {
                                isFirstElement = false;
                            }
                            else
                            {
                                GameUtils.StringBuilder.Append(", ");
                            }

                            GameUtils.StringBuilder.Append((AIBehaviourState)i);
                        }
                    }
                }

                DebugInfo = GameUtils.StringBuilder.ToString();
            }

            /// <summary>
            /// Setting feedbackEntriesLength to 0 empties the list and keeps the buffer for reuse.
            /// </summary>
            public void Clear()
            {
                Title = string.Empty;
                DebugInfo = string.Empty;
                BehaviourState = AIBehaviourState.Ally;
                SuperiorityScore = float.MinValue;
                TrustTrend = RelationTendency.Stable;
                feedbackEntriesLength = 0;
            }
        }
    }
}
