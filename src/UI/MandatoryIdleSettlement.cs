/*
 * Specialises the idle-entity mandatory for settlements. A settlement counts as idle when it is
 * the local empire's, settled, awake, producing, not captured or besieged, and building nothing.
 * When the base cache would be reused, RefreshData first re-checks the cached GUIDs and
 * invalidates the cache if any is no longer idle, so stale data does not keep the prompt (and the
 * End Turn lock named in its warning) raised. Select centres the camera on the settlement and
 * switches to its cursor, or invalidates and refreshes if the settlement has stopped being idle.
 * Refresh runs on each game snapshot change.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryIdleSettlement : MandatoryIdleEntityInfo<SettlementInfo>
    {
        public override int Priority => 60;

        protected override void RegisterSnapshot()
        {
            Snapshots.GameSnapshot.PresentationDataChanged += Refresh;
        }

        protected override void UnregisterSnapshot()
        {
            Snapshots.GameSnapshot.PresentationDataChanged -= Refresh;
        }

        protected override ref ArrayWithFrame<SettlementInfo> FindEntityArray()
        {
            return ref Snapshots.GameSnapshot.PresentationData.SettlementInfo;
        }

        protected override bool RefreshData()
        {
            var gameData = Snapshots.GameSnapshot.PresentationData;

            byte empireIndex = gameData.LocalEmpireInfo.EmpireIndex;
            // While the local empire's era index is 0, settlements never raise this prompt and the
            // cached list is left untouched.
            if (gameData.EmpireInfo[empireIndex].EraIndex == 0)
            {
                return false;
            }

            // No need to cache localEmpireInfo.EmpireIndex since base.RefreshData already does that part
            int localEmpireIndex = gameData.LocalEmpireInfo.EmpireIndex;
            ref var settlements = ref FindEntityArray();

            // Only when the base would reuse its cache; otherwise the base rebuild below already
            // re-evaluates every settlement.
            if (this.lastSyncEmpireIndex == localEmpireIndex && this.entityInfosFrame == settlements.Frame)
            {
                int count = this.idleEntitiesGuid.Length;
                for (int i = 0; i < count; i++)
                {
                    // A negative index means the settlement is gone from the lookup, and it is
                    // skipped here.
                    var index = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong)this.idleEntitiesGuid.Data[i]);
                    if (index >= 0) // Removed
                    {
                        ref var settlement = ref settlements.Data[index];
                        // PoolAllocationIndex >= 0 limits the check to slots that are in use.
                        if (settlement.PoolAllocationIndex >= 0 && !IsIdle(ref settlement))
                        {
                            Diagnostics.LogWarning($"Settlement '{settlement.EntityName}' is not considered Idle but we were about to lock the End Turn. Forcing a Refresh.");
                            // Resetting the cached pair makes the base call below rebuild the
                            // list; one stale entry is enough, so the scan stops.
                            InvalidateFrames();
                            break;
                        }
                    }
                }
            }
            return base.RefreshData();
        }

        protected override bool IsIdle(ref SettlementInfo settlementInfo)
        {
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            // A Zero GUID marks an empty slot, which cannot belong to the local empire.
            if (settlementInfo.SimulationEntityGUID == SimulationEntityGUID.Zero) // It's doesn't exist anymore. So, not mine
            {
                return false;
            }
            if (settlementInfo.EmpireIndex != empireIndex) // It's not mine
            {
                return false;
            }
            if (settlementInfo.SettlementStatus != SettlementStatuses.Settled) // Colony or outpost ready to be founded
            {
                return false;
            }
            // Uses <= Epsilon, so a net production at or below Epsilon counts as producing
            // nothing.
            if (settlementInfo.ProductionNet <= Cyrotor.FixedPoint.Epsilon) // Doesn't produce
            {
                return false;
            }
            if (!Cyrotor.StaticString.IsNullOrEmpty(settlementInfo.CurrentConstructionInfo.ConstructibleDefinitionName)) // Constructing already
            {
                return false;
            }
            if (settlementInfo.AwakeState != AwakeState.Awake) // Not awake
            {
                return false;
            }
            if (settlementInfo.IsCaptured)
            {
                return false;
            }
            if (settlementInfo.SiegeInfoIndex >= 0) // Settlement is under siege
            {
                return false;
            }
            return true;
        }

        protected override void Select(SimulationEntityGUID guid)
        {
            // The index is looked up again because the GUID comes from a cached list that may be
            // out of date.
            int index = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong)guid);
            if (index < 0)
            {
                Diagnostics.LogError(string.Format("Settlement Guid '{0}' is invalid", guid));
                return;
            }
            ref var settlement = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[index];
            // Instead of selecting a stale entry, the cache is dropped and Refresh rebuilds the
            // list.
            if (!IsIdle(ref settlement))
            {
                Diagnostics.LogError($"Settlement '{settlement.EntityName}' is not considered Idle.");
                InvalidateFrames();
                Refresh();
                return;
            }

            WorldPosition position = new WorldPosition(settlement.TileIndex);
            Presentation.Presentation.PresentationCameraController.CenterCameraAt(position);
            Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor((SimulationEntityGUID)settlement.SimulationEntityGUID);
        }
    }
}
