/*
 * Pins each territory's influence strength for the belief chosen through the society cursor. While
 * the presentation runs, changes to the society cursor data call Dirtyfy. Refresh passes the
 * per-territory strength collection to SetPresentationInfo, so the index in each override is a
 * territory index. That index is turned into the territory's centre tile to place the pin and
 * compute its row. Activation waits until the game, territory-graph and society-cursor snapshots
 * have each refreshed once.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using System.Collections;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Helpers;
    using UnityEngine;

    /// <summary>
    /// Pins which contains the <see cref="InfluenceStrength">influence strenghts</see> of all territories to a concerned gained belief.
    /// </summary>
    [Serializable]
    public class CultureInfluenceStrengthPinsSubset : PinsSubset_Old<BaseBeliefSnapshotData.InfluenceStrength>
    {
        #region PinsSubset_Old<InfluenceStrength> overrides

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            Snapshots.SocietyCursorSnapshot.PresentationDataChanged += Dirtyfy;
        }

        public override void OnPresentationShuttingDown()
        {
            Snapshots.SocietyCursorSnapshot.PresentationDataChanged -= Dirtyfy;
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted &&
                Snapshots.TerritoryGraphSnapshot.HasBeenRefreshedSinceStarted &&
                Snapshots.SocietyCursorSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override bool PinMustBeShown(BaseBeliefSnapshotData.InfluenceStrength info, int territoryIndex)
        {
            // Strengths below FixedPoint.Epsilon count as zero.
            if (info.Value < FixedPoint.Epsilon)
            {
                // No influence, no pin to display
                return false;
            }

            // The exploration check applies only when both gameplay and presentation fog of war
            // are on. Otherwise every territory passes it.
            if (Snapshots.GameSnapshot.PresentationData.IsGameplayFogOfWarEnabled && Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled)
            {
                TerritoryInfo territoryInfo = Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
                // One bit per empire. For example, empire index 3 gives mask 8 (binary 1000), and
                // the territory is hidden unless ExploredByEmpires has that bit set.
                int myEmpireMask = 1 << Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                if ((territoryInfo.ExploredByEmpires & myEmpireMask) == 0)
                {
                    // The territory is not explored, so the pin should not be revealed
                    return false;
                }
            }

            if (Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex == territoryIndex)
            {
                // Don't show pin on selected territory
                return false;
            }

            // The pin sits on the territory's centre tile. RefreshPinPosition and ComputeRowIndex
            // use the same tile, so the visibility test, placement and row all agree.
            int tileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(territoryIndex);
            Vector2 position = PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera);

            return PositioningUtils.IsPinInsideScreen(position, PinWidthHeight);
        }

        protected override void RefreshPinPosition(Pin<BaseBeliefSnapshotData.InfluenceStrength> pin, int territoryIndex)
        {
            int tileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(territoryIndex);
            pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera);
        }

        protected override int ComputeRowIndex(BaseBeliefSnapshotData.InfluenceStrength info, int index)
        {
            return WorldPosition.RowFromTileIndex(Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(index));
        }

        protected override void Refresh()
        {
            SetPresentationInfo(Snapshots.SocietyCursorSnapshot.PresentationData.SelectedTerritoryInfluencerStrengthPerTerritoryIndex, int.MaxValue);
        }

        #endregion
    }
}
