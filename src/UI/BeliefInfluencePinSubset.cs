/*
 * Places one pin per owned territory over the territory's center tile. Subclasses supply the
 * snapshot subscriptions through RegisterSnapshots and UnregisterSnapshots. These run after base
 * startup has finished and before base shutdown begins. The shared lastTerritoryIndex lets each
 * subclass notice when the cursor moves to a different territory.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

[System.Serializable]
public abstract class BeliefInfluencePinSubset : PinsSubset_Old<TerritoryBeliefInfo>
{
    /// <summary>
    /// Holds the territory index seen on the previous subclass Refresh, and -1 before the first
    /// Refresh.
    /// </summary>
    protected int lastTerritoryIndex = -1;

    protected abstract void RegisterSnapshots();

    protected abstract void UnregisterSnapshots();

    public override IEnumerator OnPresentationStarted()
    {
        yield return base.OnPresentationStarted();
        RegisterSnapshots();
    }

    public override void OnPresentationShuttingDown()
    {
        UnregisterSnapshots();
        base.OnPresentationShuttingDown();
    }

    protected override void OnActivated()
    {
        // Reset to -1 so the first Refresh after activation treats the current cursor territory as
        // a change and reattaches the panel.
        lastTerritoryIndex = -1;
        base.OnActivated();
    }

    protected override bool PinMustBeShown(TerritoryBeliefInfo info, int index)
    {
        ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[index];
        // A territory whose EmpireIndex is byte.MaxValue never gets a pin.
        if (territoryInfo.EmpireIndex == byte.MaxValue)
        {
            return false;
        }
        if (Snapshots.GameSnapshot.PresentationData.IsGameplayFogOfWarEnabled && Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled)
        {
            // ExploredByEmpires holds one bit per empire index. For local empire 3 the bit is 1 <<
            // 3 = 8, so the pin shows only if bit 3 is set. This check applies only when both
            // fog-of-war flags are on.
            int localEmpireBit = 1 << Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            if ((territoryInfo.ExploredByEmpires & localEmpireBit) == 0)
            {
                return false;
            }
        }
        int centerTileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(index);
        Vector2 screenPosition = PositioningUtils.ComputeScreenPosition(centerTileIndex, CameraGraphicService.Camera);
        return PositioningUtils.IsPinInsideScreen(screenPosition, PinWidthHeight);
    }

    protected override int ComputeRowIndex(TerritoryBeliefInfo info, int index)
    {
        // Uses the same center tile that RefreshPinPosition uses, so row ordering matches the
        // on-screen placement.
        return WorldPosition.RowFromTileIndex(Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(index));
    }

    protected override void RefreshPinPosition(Pin<TerritoryBeliefInfo> pin, int index)
    {
        int centerTileIndex = Snapshots.TerritoryGraphSnapshot.PresentationData.GetTerritoryCenterTileIndex(index);
        pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(centerTileIndex, CameraGraphicService.Camera);
    }
}
