/*
 * Shows a pin over each territory that receives influence strength from the territory chosen by
 * the religion cursor. The values come from the cursor snapshot's per-territory array, so each
 * entry's index is a territory index, and pins sit at the screen position of that territory's
 * center tile. Activation needs the game, territory graph and religion cursor snapshots to have
 * refreshed. Only religion cursor changes mark the subset dirty.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [System.Serializable]
    public class ReligionInfluenceStrengthPinsSubset : PinsSubset_Old<BaseBeliefSnapshotData.InfluenceStrength>
    {
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            Snapshots.ReligionCursorSnapshot.PresentationDataChanged += this.Dirtyfy;
        }

        public override void OnPresentationShuttingDown()
        {
            Snapshots.ReligionCursorSnapshot.PresentationDataChanged -= this.Dirtyfy;
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.TerritoryGraphSnapshot.HasBeenRefreshedSinceStarted && Snapshots.ReligionCursorSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override bool PinMustBeShown(BaseBeliefSnapshotData.InfluenceStrength info, int territoryIndex)
        {
            // Values below FixedPoint.Epsilon count as no influence.
            if (info.Value < FixedPoint.Epsilon)
            {
                return false;
            }

            // The exploration check runs only when both gameplay and presentation fog of war are
            // on; otherwise every territory passes it.
            if (Snapshots.GameSnapshot.PresentationData.IsGameplayFogOfWarEnabled && 
                Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled)
            {
                ref var territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];

                // ExploredByEmpires holds one bit per empire index; e.g. local empire 3 gives mask
                // 8, and the pin shows only if bit 3 is set.
                var empireMask = 1 << Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

                if ((territoryInfo.ExploredByEmpires & empireMask) == 0)
                {
                    return false;
                }
            }

            // No pin is shown on the territory the cursor itself points at.
            if (Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex == territoryIndex)
            {
                return false;
            }

            var tileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(territoryIndex);

            // Uses PinWidthHeight with no line extension, unlike the line-based pin subsets.
            return PositioningUtils.IsPinInsideScreen(PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera), this.PinWidthHeight);
        }

        protected override void RefreshPinPosition(Pin<BaseBeliefSnapshotData.InfluenceStrength> pin, int territoryIndex)
        {
            var tileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(territoryIndex);
            pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera);
        }

        protected override int ComputeRowIndex(BaseBeliefSnapshotData.InfluenceStrength info, int index)
        {
            // Here the index is a territory index, so the row comes from that territory's center
            // tile.
            var tileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(index);
            return WorldPosition.RowFromTileIndex(tileIndex);
        }

        protected override void Refresh()
        {
            // Rebuilds from the cursor snapshot's strength array, indexed by territory.
            SetPresentationInfo(Snapshots.ReligionCursorSnapshot.PresentationData.SelectedTerritoryInfluencerStrengthPerTerritoryIndex, int.MaxValue);
        }
    }
}
