/*
 * Nested clients of MouseMarkersWindow, each of which builds the mouse marker text for one kind of
 * presentation cursor. IsActivable ties a client to the current cursor type. OnPresentationStarted
 * and OnCursorChanged subscribe the client to snapshot, cursor or static cursor events, and the
 * handlers store the latest data and call Dirtyfy. The protected Refresh then writes localized
 * text into the StringBuilder and returns a MarkerState. Failure flags go through
 * FailureUtils.GenerateFailures, with AppendParam adding values such as costs, and are translated
 * into the same builder. Each shutdown handler removes exactly the handlers its start handler
 * added.
 */
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Interactables;
using ArmyActionAtPosition = Cyrotor.Mercury.Interop.PathArmyAction;

namespace Cyrotor.Mercury.UI
{
	using Presentation = Cyrotor.Mercury.Presentation.Presentation;
	using static Cyrotor.Mercury.UI.Utils;
    partial class MouseMarkersWindow
    {
        /// <summary>
        /// Shows the count of population being dragged onto a workplace. It is active only while
        /// Refresh has been given a workplace and a positive count.
        /// </summary>
        public class PopulationAssignationClient : AbstractClient
        {
            /// <summary>
            /// Both fields are written only by the public Refresh and by Clear. Until the first
            /// Refresh, NotWorkplace keeps the client inactive whatever the count.
            /// </summary>
            private WorkplaceTypes workplaceType = WorkplaceTypes.NotWorkplace;
            private int lastCount;

            /// <summary>
            /// Stays visible over UI, where the population is dragged.
            /// </summary>
            public override bool HiddenOverUI => false;

            public WorkplaceTypes WorkplaceType => workplaceType;

            /// <summary>
            /// For example, Refresh(a workplace, 3) makes this true. A count of 0 or a negative
            /// count makes it false even when a workplace is set.
            /// </summary>
            public override bool IsActivable
            {
                get
                {
                    if (workplaceType != WorkplaceTypes.NotWorkplace)
                    {
                        return lastCount > 0;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Stores the drag state as given, with no clamping, and only marks the client dirty.
            /// The text itself is built by the protected Refresh overload.
            /// </summary>
            public void Refresh(WorkplaceTypes workplaceType, int populationCount)
            {
                this.workplaceType = workplaceType;
                lastCount = populationCount;
                Dirtyfy();
            }

            /// <summary>
            /// Deactivates the client, because IsActivable becomes false and the window releases it
            /// on its next Refresh.
            /// </summary>
            public void Clear()
            {
                workplaceType = WorkplaceTypes.NotWorkplace;
                lastCount = 0;
                Dirtyfy();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                // For example, a count of 3 gives "x3 [Population]". The bracketed part is
                // appended as is, with no Localize call.
                stringBuilder.Append($"x{lastCount} [Population]");
                // No failure is evaluated here, so the state is always Instructive.
                return MarkerState.Instructive;
            }
        }

        /// <summary>
        /// Prompts for investing in a resource deposit. The hovered index comes from the cursor's
        /// HoveredResourcesDepositChanged event, and the per-deposit data comes from the shared
        /// snapshot, whose changes also mark this client dirty.
        /// </summary>
        public class ResourceDepositInvestmentClient : AbstractClient
        {
            private ResourceDepositeInvestmentCursor cursor;
            /// <summary>
            /// -1 means no deposit is hovered and leads to the select-a-valid-tile prompt.
            /// </summary>
            private int hoveredRessourcesDeposit = -1;
            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is ResourceDepositeInvestmentCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                // The snapshot handler lets the text follow new deposit data even while the
                // hovered index stays the same.
                ResourceDepositInvestmentCursorSnapshot.Snapshot.PresentationDataChanged += Dirtyfy;
            }

            public override void OnPresentationShuttingDown()
            {
                ResourceDepositInvestmentCursorSnapshot.Snapshot.PresentationDataChanged -= Dirtyfy;
                // Resetting to -1 means a new presentation starts on the select-a-valid-tile
                // prompt instead of indexing the new snapshot with a stale value.
                hoveredRessourcesDeposit = -1;
                base.OnPresentationShuttingDown();
            }

            public override void OnCursorChanged(Cursor cursor)
            {
                // A new cursor of this type subscribes every time, with no check for one already
                // held. Only a cursor of another type unsubscribes.
                if (cursor is ResourceDepositeInvestmentCursor resourceDepositeInvestmentCursor)
                {
                    this.cursor = resourceDepositeInvestmentCursor;
                    this.cursor.HoveredResourcesDepositChanged += OnHoveredTerritoryChanged;
                }
                else if (this.cursor != null)
                {
                    // Detaching stops a replaced cursor from moving the hovered index. The index
                    // itself is kept here and reset only at shutdown.
                    this.cursor.HoveredResourcesDepositChanged -= OnHoveredTerritoryChanged;
                    this.cursor = null;
                }
            }

            protected override MarkerState Refresh(StringBuilder text)
            {
                if (hoveredRessourcesDeposit < 0)
                {
                    text.Append("%MouseMarkersResourceDepositSelectAValidTile".Localize());
                    return MarkerState.Invalid;
                }
                // Indexes straight into DepositsInfos. The hovered index must be within the
                // current snapshot's array.
                ref ResourceDepositInvestmentInfo value = ref ResourceDepositInvestmentCursorSnapshot.Snapshot.PresentationData.DepositsInfos[hoveredRessourcesDeposit];
                // The ref local reads the array element in place, and both flag families come from
                // that same entry.
                FailureFlags failureFlags = value.FailureFlags;
                AffinityActionFailureFlags affinityFailureFlags = value.AffinityFailureFlags;
                // General failure flags take precedence. Affinity failures are shown only when
                // there are no general failures.
                if (failureFlags != 0 || affinityFailureFlags != AffinityActionFailureFlags.None)
                {
                    // The else branch below runs only when failureFlags is zero, so there the
                    // affinity flags are known to be set.
                    if (failureFlags != 0)
                    {
                        (FailureUtils.GenerateFailures(failureFlags) as IFailureWorker).Translate(text);
                    }
                    else if (affinityFailureFlags != AffinityActionFailureFlags.None)
                    {
                        (FailureUtils.GenerateFailures(affinityFailureFlags) as IFailureWorker).Translate(text);
                    }
                    return MarkerState.Invalid;
                }
                // With no failures, the investment type picks between two messages, both with the
                // culture cost. An unknown type is shown as invalid with no text.
                switch (value.InvestmentType)
                {
                    case ResourceDepositInvestmentOutcomeType.None:
                        // No failures and no outcome is treated as inconsistent data: it is logged
                        // and shown as Invalid with an empty text.
                        Diagnostics.LogError($"Resource deposit {hoveredRessourcesDeposit} has no failure flags and yet has no investment type.");
                        return MarkerState.Invalid;
                    // These three outcomes share the invest-in-extractor message. The cost is
                    // formatted with FormatAmount, not with FormatCost as in the failure texts of
                    // other clients.
                    case ResourceDepositInvestmentOutcomeType.AnnexedTileExtractorNeedRecord:
                    case ResourceDepositInvestmentOutcomeType.RefreshExtractor:
                    case ResourceDepositInvestmentOutcomeType.InvestInExtractor:
                        "%MouseMarkersResourceClickToInvestInExtractor".StartLocalize().AddParam(FormatUtils.FormatAmount(value.CulturCost)).Translate(text);
                        return MarkerState.Valid;
                    // These three outcomes share the build-an-extractor message, with the same
                    // culture cost parameter.
                    case ResourceDepositInvestmentOutcomeType.ExtractExploitedTile:
                    case ResourceDepositInvestmentOutcomeType.ExtractNewTile:
                    case ResourceDepositInvestmentOutcomeType.ExtractTileAnnexedThisTurn:
                        "%MouseMarkersResourceClickToBuildAnExtractor".StartLocalize().AddParam(FormatUtils.FormatAmount(value.CulturCost)).Translate(text);
                        return MarkerState.Valid;
                    default:
                        return MarkerState.Invalid;
                }
            }

            private void OnHoveredTerritoryChanged(int resourcesDepositIndex)
            {
                // For example, index 5 makes the next Refresh read DepositsInfos[5], and -1
                // returns to the prompt.
                hoveredRessourcesDeposit = resourcesDepositIndex;
                Dirtyfy();
            }
        }

        /// <summary>
        /// Offers to annex a hovered tile. All of its text state comes from the cursor's
        /// HoveredTileStealableChanged event. Snapshot changes only mark it dirty so the text is
        /// rebuilt.
        /// </summary>
        public class StealTerritoryCursorClient : AbstractClient
        {
            private ArmyStealTerritoryCursor cursor;
            /// <summary>
            /// Starts at 0 rather than -1, so the first refresh before any hover event depends on
            /// isCurrentlyHoveredTileStealable, which starts false.
            /// </summary>
            private int currentHoveredTileIndex;
            /// <summary>
            /// These three fields and the index hold the last event payload, and only Refresh reads
            /// them.
            /// </summary>
            private bool isCurrentlyHoveredTileStealable;
            private AffinityActionFailureFlags currentFailureFlags;
            private FixedPoint currentStealCost;
            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is ArmyStealTerritoryCursor;

            public override void OnPresentationStarted()
            {
                // This client subscribes before the base handler, unlike the others. There is no
                // dependency on that order in the shown code.
                StealTerritoryCursorSnapshot.Snapshot.PresentationDataChanged += Dirtyfy;
                base.OnPresentationStarted();
            }

            public override void OnPresentationShuttingDown()
            {
                StealTerritoryCursorSnapshot.Snapshot.PresentationDataChanged -= Dirtyfy;
                base.OnPresentationShuttingDown();
            }

            public override void OnCursorChanged(Cursor cursor)
            {
                // A cursor of another type detaches the held one. A second steal cursor that
                // arrives while one is held is not subscribed, so events keep coming from the
                // first.
                if (!(cursor is ArmyStealTerritoryCursor armyStealTerritoryCursor))
                {
                    if (this.cursor != null)
                    {
                        this.cursor.HoveredTileStealableChanged -= OnHoveredStealableTileChanged;
                        // The cached tile state is not cleared here, so returning to this cursor
                        // first shows the last values until a new event arrives.
                        this.cursor = null;
                    }
                }
                else if (this.cursor == null)
                {
                    this.cursor = armyStealTerritoryCursor;
                    this.cursor.HoveredTileStealableChanged += OnHoveredStealableTileChanged;
                }
            }

            protected override MarkerState Refresh(StringBuilder text)
            {
                // The box stays hidden for tiles that cannot be stolen and when no territory is
                // selected, rather than showing a failure.
                if (currentHoveredTileIndex < 0 || !isCurrentlyHoveredTileStealable || (currentFailureFlags & AffinityActionFailureFlags.NoTerritorySelected) != 0)
                {
                    return MarkerState.Invisible;
                }
                // With no failure flags, the annex prompt shows the steal cost. For example,
                // stealable with None gives Valid, and stealable with MoneyCost gives Invalid.
                if (currentFailureFlags == AffinityActionFailureFlags.None)
                {
                    "%MouseMarkersClickToAnnexTerritory".StartLocalize().AddParam(FormatUtils.FormatCost(currentStealCost)).Translate(text);
                    return MarkerState.Valid;
                }
                (FailureUtils.GenerateFailures(currentFailureFlags).AppendParam(AffinityActionFailureFlags.MoneyCost, FormatUtils.FormatCost(currentStealCost)) as IFailureWorker).Translate(text);
                // In the failure text, only MoneyCost receives a parameter, the formatted steal
                // cost. Other flags are translated without values.
                return MarkerState.Invalid;
            }

            private void OnHoveredStealableTileChanged(int tileIndex, bool isStealable, AffinityActionFailureFlags failureFlags, FixedPoint stealCost)
            {
                // The whole payload is copied with no change check, so every event marks the
                // client dirty.
                currentHoveredTileIndex = tileIndex;
                isCurrentlyHoveredTileStealable = isStealable;
                currentFailureFlags = failureFlags;
                currentStealCost = stealCost;
                Dirtyfy();
            }
        }

        /// <summary>
        /// Drives the cultural influence action. The cursor supplies the selected territory, the
        /// cursor snapshot supplies the per-territory failures, cooldown and money cost, and the
        /// affinity panel snapshot supplies the cost shown when the action is valid.
        /// </summary>
        public class InfluenceBombClient : AbstractClient
        {
            private CulturalAffinityAbilitySocietyCursor cursor;

            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is CulturalAffinityAbilitySocietyCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                // Snapshot changes redraw the text even when the selection stays the same.
                CulturalAffinityCursorSnapshot.Snapshot.PresentationDataChanged += Dirtyfy;
            }

            public override void OnPresentationShuttingDown()
            {
                CulturalAffinityCursorSnapshot.Snapshot.PresentationDataChanged -= Dirtyfy;
                base.OnPresentationShuttingDown();
            }

            public override void OnCursorChanged(Cursor cursor)
            {
                if (!(cursor is CulturalAffinityAbilitySocietyCursor culturalAffinityAbilitySocietyCursor))
                {
                    if (this.cursor != null)
                    {
                        // Both handlers are removed together, matching the pair added below, so a
                        // detached cursor triggers neither redraws nor feedback.
                        this.cursor.HoveredTerritoryChanged -= Dirtyfy;
                        this.cursor.IncorrectTerritorySelected -= OnInvalidInput;
                        this.cursor = null;
                    }
                }
                else if (this.cursor == null)
                {
                    // As with the steal client, only the first cursor of this type is subscribed
                    // while one is held.
                    this.cursor = culturalAffinityAbilitySocietyCursor;
                    // The hovered territory is redrawn on change. An invalid click plays the
                    // window's invalid-input feedback.
                    this.cursor.HoveredTerritoryChanged += Dirtyfy;
                    this.cursor.IncorrectTerritorySelected += OnInvalidInput;
                }
            }

            protected override MarkerState Refresh(StringBuilder text)
            {
                // cursor is set in OnCursorChanged. Refresh runs only while the current cursor is
                // of this type, which relies on that event reaching this client first.
                int selectedTerritoryIndex = cursor.SelectedTerritoryIndex;
                // A negative index means no territory is selected yet, so the instruction text is
                // shown.
                if (selectedTerritoryIndex < 0)
                {
                    text.Append(Utils.TextUtils.Localize("%CultureInfluenceBombInstruction"));
                    return MarkerState.Instructive;
                }
                // An index of 0 or more indexes FailureFlagsByTerritory directly, so it must be
                // within that snapshot array.
                AffinityActionFailureFlags affinityActionFailureFlags = CulturalAffinityCursorSnapshot.Snapshot.PresentationData.FailureFlagsByTerritory[selectedTerritoryIndex];
                // With no flags, the valid text shows the action cost taken from
                // AffinityPanelSnapshot. Otherwise the failure text gets two parameters from the
                // cursor snapshot: the formatted Cooldown duration for the Cooldown flag and the
                // MoneyCost for the MoneyCost flag.
                if (affinityActionFailureFlags == AffinityActionFailureFlags.None)
                {
                    FixedPoint cultureAffinityActionCost = AffinityPanelSnapshot.Snapshot.PresentationData.CulturalAffinityInfo.CultureAffinityActionCost;
                    "%CultureInfluenceBombValid".StartLocalize().AddParam(FormatUtils.FormatAmount(cultureAffinityActionCost)).Translate(text);
                    return MarkerState.Valid;
                }
                (FailureUtils.GenerateFailures(affinityActionFailureFlags).AppendParam(AffinityActionFailureFlags.Cooldown, FormatUtils.FormatDuration(CulturalAffinityCursorSnapshot.Snapshot.PresentationData.Cooldown)).AppendParam(AffinityActionFailureFlags.MoneyCost, FormatUtils.FormatCost(CulturalAffinityCursorSnapshot.Snapshot.PresentationData.MoneyCost)) as IFailureWorker).Translate(text);
                return MarkerState.Invalid;
            }
        }

        /// <summary>
        /// Explains army movement and actions at the mouse position. Each Refresh reads the current
        /// cursor's LastArmyActionParam. The static OnMove event marks the client dirty, so no
        /// per-cursor subscription or OnCursorChanged override is needed.
        /// </summary>
        public class BaseArmyCursorClient : AbstractClient
        {
            /// <summary>
            /// Reinforcement failures that overlap this mask suppress every reinforcement message.
            /// The flags in it are taken as is.
            /// </summary>
            private static BattleReinforcementFailureFlags joinBattleIgnoreMask = (BattleReinforcementFailureFlags)108uL;


            public override bool IsActivable
            {
                get
                {
                    // Active only for army cursors that ask for the mouse window. A BaseArmyCursor
                    // with ShowMouseCursorWindow false falls through to later clients.
                    if (Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor { ShowMouseCursorWindow: not false })
                    {
                        return true;
                    }
                    return false;
                }
            }

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                // OnMove is static, so it is subscribed once per presentation and removed at
                // shutdown.
                Cyrotor.Mercury.Presentation.BaseArmyCursor.OnMove += Dirtyfy;
            }

            public override void OnPresentationShuttingDown()
            {
                Cyrotor.Mercury.Presentation.BaseArmyCursor.OnMove -= Dirtyfy;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                MarkerState result;
                // The as cast relies on Refresh running only while IsActivable holds. With any
                // other cursor it would give null and the next line would throw.
                BaseArmyCursor baseArmyCursor = Presentation.PresentationCursorController.CurrentCursor as BaseArmyCursor;
                // These are local copies, so clearing a bit below does not alter the cursor's
                // stored parameters.
                ArmyActionFailureFlags armyActionFailureFlags = baseArmyCursor.LastArmyActionParam.ArmyActionFailureFlags;
                PathArmyActionFailureFlags pathArmyActionFailureFlags = baseArmyCursor.LastArmyActionParam.PathArmyActionFailureFlags;
                PathArmyActionConditionFlags pathArmyActionConditionFlags = baseArmyCursor.LastArmyActionParam.PathArmyActionConditionFlags;
                // When the action at the position is a bombard, the NotBombardTarget failure does
                // not apply.
                if ((baseArmyCursor.LastArmyActionParam.ArmyActionAtPosition & ArmyActionAtPosition.Bombard) != ArmyActionAtPosition.None)
                {
                    // For example, a Bombard action whose only failure is NotBombardTarget ends
                    // with no army failures, and with no path failures it takes the Valid branch.
                    armyActionFailureFlags &= ~ArmyActionFailureFlags_Part1.NotBombardTarget;
                }
                if (pathArmyActionFailureFlags != 0 || armyActionFailureFlags != ArmyActionFailureFlags.None)
                {
                    // All families are appended in a fixed order: path failures, the first and
                    // second army parts, airport failures, then reinforcement failures. A family
                    // with no bits adds nothing meaningful, but it is still passed through
                    // GenerateFailures.
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(baseArmyCursor.LastArmyActionParam.PathArmyActionFailureFlags) as IFailureWorker).Translate(stringBuilder);
                    (FailureUtils.GenerateFailures(armyActionFailureFlags.FirstFailureFlags) as IFailureWorker).Translate(stringBuilder);
                    (FailureUtils.GenerateFailures(armyActionFailureFlags.SecondFailureFlags) as IFailureWorker).Translate(stringBuilder);
                    (FailureUtils.GenerateFailures(baseArmyCursor.LastArmyActionParam.AirportFailureFlags) as IFailureWorker).Translate(stringBuilder);
                    // Reinforcement reasons are added only when none of the masked flags is set.
                    if ((baseArmyCursor.LastArmyActionParam.BattleReinforcementFailureFlags & joinBattleIgnoreMask) == BattleReinforcementFailureFlags.None)
                    {
                        // The worker is built first so that a parameter can be attached before
                        // Translate.
                        IFailureWorker<BattleReinforcementFailureFlags> failureWorker = FailureUtils.GenerateFailures(baseArmyCursor.LastArmyActionParam.BattleReinforcementFailureFlags);
                        // A locked battle action gets the text of its unlock condition as a
                        // parameter.
                        if ((baseArmyCursor.LastArmyActionParam.BattleReinforcementFailureFlags & BattleReinforcementFailureFlags.BattleActionNotUnlocked) != 0)
                        {
                            // The unlock info is taken by ref from the army cursor snapshot and
                            // passed by ref to Localize, whose text fills the
                            // BattleActionNotUnlocked parameter.
                            ref ActionUnlockInfo reinforcementActionUnlockInfo = ref ArmyCursorSnapshot.Snapshot.PresentationData.ReinforcementActionUnlockInfo;
                            failureWorker.AppendParam(BattleReinforcementFailureFlags.BattleActionNotUnlocked, UnlockUtils.Actions.Localize(ref reinforcementActionUnlockInfo));
                        }
                        failureWorker.Translate(stringBuilder);
                    }
                }
                else
                {
                    // The Valid branch can still carry text, so a valid move may show notes.
                    result = MarkerState.Valid;
                    // Condition flags on a valid path are shown as notes under a Valid state.
                    if (pathArmyActionConditionFlags != PathArmyActionConditionFlags.None)
                    {
                        (FailureUtils.GenerateFailures(baseArmyCursor.LastArmyActionParam.PathArmyActionConditionFlags) as IFailureWorker).Translate(stringBuilder);
                    }
                    // The ransack instruction comes after any condition notes, on its own line.
                    if ((baseArmyCursor.LastArmyActionParam.ArmyActionAtPosition & ArmyActionAtPosition.Ransack) != ArmyActionAtPosition.None)
                    {
                        stringBuilder.AppendInNewLine("%MouseInstructionRansack".Localize());
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Placement failures at the cursor position, read fresh from the district placement
        /// snapshot on each Refresh. Only that snapshot's change event marks the client dirty.
        /// </summary>
        public class DistrictPlacementCursorClient : AbstractClient
        {
            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is DistrictPlacementCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                DistrictPlacementCursorSnapshot.Snapshot.PresentationDataChanged += Dirtyfy;
            }

            public override void OnPresentationShuttingDown()
            {
                DistrictPlacementCursorSnapshot.Snapshot.PresentationDataChanged -= Dirtyfy;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                MarkerState result;
                ConstructiblePlacementCursorSnapshot<DistrictPlacementEvaluation>.Data presentationData = DistrictPlacementCursorSnapshot.Snapshot.PresentationData;
                // Only FailureAtPosition is consulted. Any bit in it gives Invalid with the
                // translated reasons.
                if (presentationData.PlacementEvaluation.FailureAtPosition != DistrictPlacementFailureFlags.None)
                {
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(presentationData.PlacementEvaluation.FailureAtPosition) as IFailureWorker).Translate(stringBuilder);
                }
                else
                {
                    // A valid placement shows no box. Only failures are explained.
                    result = MarkerState.Invisible;
                }
                return result;
            }
        }

        /// <summary>
        /// Camp creation prompt with its instant costs, read from the settlement placement
        /// snapshot.
        /// </summary>
        public class CampCreationClient : AbstractClient
        {
            public override bool IsActivable
            {
                get
                {
                    // Settlement cursors of another settle type leave this client inactive, so it
                    // only speaks for camps.
                    if (Presentation.PresentationCursorController.CurrentCursor is SettlementPlacementCursor settlementPlacementCursor && settlementPlacementCursor.GetSettleType() == SettlementPlacementCursor.SettleType.Camp)
                    {
                        return true;
                    }
                    return false;
                }
            }

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                // A named method is used instead of a lambda, so the -= at shutdown matches the
                // same delegate and really detaches.
                SettlementPlacementCursorSnapshot.Snapshot.PresentationDataChanged += OnPresentationDataChanged;
            }

            public override void OnPresentationShuttingDown()
            {
                SettlementPlacementCursorSnapshot.Snapshot.PresentationDataChanged -= OnPresentationDataChanged;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                ConstructiblePlacementCursorSnapshot<CampPlacementEvaluation>.Data presentationData = SettlementPlacementCursorSnapshot.Snapshot.PresentationData;
                FixedPoint instantMoneyCost = presentationData.PlacementEvaluation.InstantMoneyCost;
                FixedPoint instantInfluenceCost = presentationData.PlacementEvaluation.InstantInfluenceCost;
                FixedPoint instantUnitCost = presentationData.PlacementEvaluation.InstantUnitCost;
                ArmyActionFailureFlags settleFailure = presentationData.PlacementEvaluation.SettleFailure;
                // Example: money 50, influence 0, unit 2 gives the with-cost prompt, a money line
                // and a unit line shown as -2. On failure, the first part gets the three costs as
                // parameters for the insufficient money, influence and unit flags, with the unit
                // cost not negated, and the second part is chained onto the same worker.
                if (settleFailure == ArmyActionFailureFlags.None)
                {
                    // The with-cost prompt is used when any of the three costs is above zero. Each
                    // positive cost then gets its own line.
                    string lockey = ((instantMoneyCost > FixedPoint.Zero || instantInfluenceCost > FixedPoint.Zero || instantUnitCost > FixedPoint.Zero) ? "%MouseInstructionCampCreationWithCost" : "%MouseInstructionCampCreation");
                    stringBuilder.Append(lockey.Localize());
                    if (instantMoneyCost > FixedPoint.Zero)
                    {
                        stringBuilder.AppendInNewLine(FormatUtils.FormatCost(instantMoneyCost, UIResourceType.CampMoneyCost));
                    }
                    if (instantInfluenceCost > FixedPoint.Zero)
                    {
                        stringBuilder.AppendInNewLine(FormatUtils.FormatCost(instantInfluenceCost, UIResourceType.CampInfluenceCost));
                    }
                    if (instantUnitCost > FixedPoint.Zero)
                    {
                        // The unit cost is negated for display.
                        stringBuilder.AppendInNewLine(FormatUtils.FormatCost(-instantUnitCost, UIResourceType.CampUnitCost));
                    }
                    return MarkerState.Valid;
                }
                (FailureUtils.GenerateFailures(settleFailure.FirstFailureFlags).AppendParam(ArmyActionFailureFlags_Part1.InsufficientMoney, FormatUtils.FormatCost(instantMoneyCost)).AppendParam(ArmyActionFailureFlags_Part1.InsufficientInfluence, FormatUtils.FormatCost(instantInfluenceCost)).AppendParam(ArmyActionFailureFlags_Part1.InsufficientUnit, FormatUtils.FormatCost(instantUnitCost)) as IFailureWorker).GenerateFailures(settleFailure.SecondFailureFlags).Translate(stringBuilder);
                return MarkerState.Invalid;
            }

            private void OnPresentationDataChanged()
            {
                Dirtyfy();
            }
        }

        public class EmpireWideConstructionPlacementCursorClient : AbstractClient
        {
            /// <summary>
            /// Same pattern as the district client, but reads its own snapshot. It shares the
            /// DistrictPlacementEvaluation data type and DistrictPlacementFailureFlags.
            /// </summary>
            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is EmpireWideConstructionPlacementCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                EmpireWideConstructionPlacementCursorSnapshot.Snapshot.PresentationDataChanged += Dirtyfy;
            }

            public override void OnPresentationShuttingDown()
            {
                EmpireWideConstructionPlacementCursorSnapshot.Snapshot.PresentationDataChanged -= Dirtyfy;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                MarkerState result;
                ConstructiblePlacementCursorSnapshot<DistrictPlacementEvaluation>.Data presentationData = EmpireWideConstructionPlacementCursorSnapshot.Snapshot.PresentationData;
                if (presentationData.PlacementEvaluation.FailureAtPosition != DistrictPlacementFailureFlags.None)
                {
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(presentationData.PlacementEvaluation.FailureAtPosition) as IFailureWorker).Translate(stringBuilder);
                }
                else
                {
                    // As with districts, a placement with no failures shows no box.
                    result = MarkerState.Invisible;
                }
                return result;
            }
        }

        /// <summary>
        /// Battle unit cursor failures. It keeps the last path and attack flags from the static
        /// FailureFlagsChanged event and turns them into a text.
        /// </summary>
        public class BattleCursorClient : AbstractClient
        {
            /// <summary>
            /// This constant is not referenced. Refresh repeats the same three flags inline.
            /// </summary>
            private const BattleAttackFailureFlags AttackFailureFlagsToIgnore = BattleAttackFailureFlags.AttackerNotLocked | BattleAttackFailureFlags.DefenderNotLocked | BattleAttackFailureFlags.NotAdjacent;
            /// <summary>
            /// Both fields start at their default values and persist across cursor changes until
            /// the next event.
            /// </summary>
            private PathResultStatus pathFailureFlags;

            private BattleAttackFailureFlags attackFailureFlags;

            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                BattleUnitCursor.FailureFlagsChanged += BattleUnitCursor_FailureFlagsChanged;
            }

            public override void OnPresentationShuttingDown()
            {
                BattleUnitCursor.FailureFlagsChanged -= BattleUnitCursor_FailureFlagsChanged;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                // Clears the stored flags themselves, so lock and adjacency failures never show,
                // even after later refreshes.
                attackFailureFlags &= ~(BattleAttackFailureFlags.AttackerNotLocked | BattleAttackFailureFlags.DefenderNotLocked | BattleAttackFailureFlags.NotAdjacent);
                MarkerState result;
                // NeedConfirmation and NoCapacity path results do not count as failures here, so
                // attack failures are checked next.
                if (pathFailureFlags != PathResultStatus.NoFailureFlags && pathFailureFlags != PathResultStatus.NeedConfirmation && pathFailureFlags != PathResultStatus.NoCapacity)
                {
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(pathFailureFlags) as IFailureWorker).Translate(stringBuilder);
                }
                else if (attackFailureFlags != BattleAttackFailureFlags.NoFailureFlags)
                {
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(attackFailureFlags) as IFailureWorker).Translate(stringBuilder);
                }
                else
                {
                    // No failures shows no box rather than a Valid text.
                    result = MarkerState.Invisible;
                }
                return result;
            }

            /// <summary>
            /// The comparison uses the stored values, which Refresh may already have masked. A new
            /// event carrying the masked flags therefore counts as a change and redraws once.
            /// </summary>
            private void BattleUnitCursor_FailureFlagsChanged(PathResultStatus pathFailureFlags, BattleAttackFailureFlags attackFailureFlags)
            {
                // Dirties the client only on a real change, which avoids rebuilding the text every
                // time the event fires.
                if (this.pathFailureFlags != pathFailureFlags || this.attackFailureFlags != attackFailureFlags)
                {
                    this.pathFailureFlags = pathFailureFlags;
                    this.attackFailureFlags = attackFailureFlags;
                    Dirtyfy();
                }
            }
        }

        /// <summary>
        /// Bombard cursor feedback. It listens to the static event of BaseArmyDamageCursor but is
        /// active only while an ArmyBombardCursor is current.
        /// </summary>
        public class ArmyBombardClient : AbstractClient
        {
            private ArmyActionFailureFlags failureFlags;

            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is ArmyBombardCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                BaseArmyDamageCursor.FailureFlagsChanged += BaseArmyDamageCursor_FailureFlagsChanged;
            }

            public override void OnPresentationShuttingDown()
            {
                BaseArmyDamageCursor.FailureFlagsChanged -= BaseArmyDamageCursor_FailureFlagsChanged;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                MarkerState result;
                // Three outcomes: no flags is Invisible, flags that are all within
                // ValidActionFailureFlags is Valid, and any other bit is Invalid.
                if (failureFlags == ArmyActionFailureFlags.None)
                {
                    result = MarkerState.Invisible;
                }
                else if ((failureFlags & ~ArmyBombardCursor.ValidActionFailureFlags) == ArmyActionFailureFlags.None)
                {
                    result = MarkerState.Valid;
                    (FailureUtils.GenerateFailures(PathArmyActionConditionFlags.IsAction) as IFailureWorker).Translate(stringBuilder);
                }
                else
                {
                    // Both parts of the flags are chained on one worker, so all reasons are
                    // translated together.
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(failureFlags.FirstFailureFlags).GenerateFailures(failureFlags.SecondFailureFlags) as IFailureWorker).Translate(stringBuilder);
                }
                return result;
            }

            private void BaseArmyDamageCursor_FailureFlagsChanged(ArmyActionFailureFlags failureFlags)
            {
                // Identical flags are ignored, so repeated events do not rebuild the text.
                if (failureFlags != this.failureFlags)
                {
                    this.failureFlags = failureFlags;
                    Dirtyfy();
                }
            }
        }

        /// <summary>
        /// Same three-way logic as the bombard client, for squadron damage cursors, with a single
        /// flag family and no split into parts.
        /// </summary>
        public class SquadronDamageClient : AbstractClient
        {
            private SquadronActionFailureFlags failureFlags;

            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is BaseSquadronDamageCursor;

            public override void OnPresentationStarted()
            {
                base.OnPresentationStarted();
                BaseSquadronDamageCursor.FailureFlagsChanged += BaseSquadronDamageCursor_FailureFlagsChanged;
            }

            public override void OnPresentationShuttingDown()
            {
                BaseSquadronDamageCursor.FailureFlagsChanged -= BaseSquadronDamageCursor_FailureFlagsChanged;
                base.OnPresentationShuttingDown();
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                MarkerState result;
                if (failureFlags == SquadronActionFailureFlags.None)
                {
                    result = MarkerState.Invisible;
                }
                else if ((failureFlags & ~BaseSquadronDamageCursor.ValidActionFailureFlags) == 0)
                {
                    result = MarkerState.Valid;
                    (FailureUtils.GenerateFailures(PathArmyActionConditionFlags.IsAction) as IFailureWorker).Translate(stringBuilder);
                }
                else
                {
                    result = MarkerState.Invalid;
                    (FailureUtils.GenerateFailures(failureFlags) as IFailureWorker).Translate(stringBuilder);
                }
                return result;
            }

            private void BaseSquadronDamageCursor_FailureFlagsChanged(SquadronActionFailureFlags failureFlags)
            {
                if (failureFlags != this.failureFlags)
                {
                    this.failureFlags = failureFlags;
                    Dirtyfy();
                }
            }
        }

        /// <summary>
        /// Ping placement feedback. It keeps a subscription to the current ping cursor's
        /// HoveredTileChanged event for redraws.
        /// </summary>
        public class PingCursorClient : AbstractClient
        {
            private PingCursor cursor;
            private PingFailureFlags failureFlags;

            public override bool IsActivable => Presentation.PresentationCursorController.CurrentCursor is PingCursor;

            public override void OnCursorChanged(Cursor cursor)
            {
                // Always detaches from the old cursor first, so replacing one ping cursor with
                // another leaves only one subscription.
                if (this.cursor != null)
                {
                    this.cursor.HoveredTileChanged -= PingCursor_HoveredTileChanged;
                }
                // The as cast leaves cursor null for any other cursor type, which ends the
                // subscription until a ping cursor returns.
                this.cursor = cursor as PingCursor;
                if (this.cursor != null)
                {
                    this.cursor.HoveredTileChanged += PingCursor_HoveredTileChanged;
                }
            }

            protected override MarkerState Refresh(StringBuilder stringBuilder)
            {
                // Reads the flags from the cursor, not the stored field. A valid ping appends no
                // text, so the box stays hidden.
                if (cursor.PingPlacementFailureFlags == PingFailureFlags.None)
                {
                    // Valid with no appended text.
                    return MarkerState.Valid;
                }
                (FailureUtils.GenerateFailures(cursor.PingPlacementFailureFlags) as IFailureWorker).Translate(stringBuilder);
                return MarkerState.Invalid;
            }

            private void PingCursor_HoveredTileChanged(PingFailureFlags failureFlags)
            {
                // The payload is stored, and the Dirtyfy call is what makes Refresh read the
                // cursor's flags again.
                this.failureFlags = failureFlags;
                Dirtyfy();
            }
        }
    }
}
