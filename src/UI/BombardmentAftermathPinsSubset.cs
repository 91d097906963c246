/*
 * Shows a pin for each bombardment aftermath stack, raised above its tile by a line whose height
 * and offset shrink as the camera scale grows. Refresh pushes the snapshot's stack array into the
 * pins. It forces a full update whenever the aftermath info frame changes, then clears the
 * selection if the selected stack no longer exists. Left-clicking a pin selects its stack, which
 * hides that pin. Dismissing a pin posts orders to hide the matching notification and to
 * acknowledge its aftermaths. Air strike and artillery collection changes force a refresh, because
 * a pin's visibility depends on those strikes' states. The selection is cleared on local empire
 * change, cursor change and deactivation.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

[Serializable]
public class BombardmentAftermathPinsSubset : PinsSubset_Old<BombardmentAftermathStack>
{
    [SerializeField]
    private float pinLineHeightFactor = 4500f;

    /// <summary>
    /// Divided by the camera scale, then added to the pin's x and subtracted from its y.
    /// </summary>
    [SerializeField]
    private float offsetFactor = 1500f;

    /// <summary>
    /// Identifies the selected stack by its pool allocation index, not by its slot in the stack
    /// array. -1 means no selection.
    /// </summary>
    private int selectedBombardmentAftermathStackPoolAllocationIndex = -1;

    /// <summary>
    /// Last BombardmentAftermathInfo frame seen by Refresh. -1 makes the next Refresh force an
    /// update.
    /// </summary>
    private int bombardmentAftermathInfoFrame = -1;

    public int SelectedBombardmentAftermathStackPoolAllocationIndex
    {
        get
        {
            return selectedBombardmentAftermathStackPoolAllocationIndex;
        }
        set
        {
            // Acts only on an actual change, so repeated resets to -1 do nothing. On a change, the
            // pins are refreshed before listeners hear of it.
            if (selectedBombardmentAftermathStackPoolAllocationIndex != value)
            {
                selectedBombardmentAftermathStackPoolAllocationIndex = value;
                OnBombardmentAftermathSelected();
                this.SelectedBombardmentAftermathPoolAllocationIndexChanged?.Invoke();
            }
        }
    }

    public event Action SelectedBombardmentAftermathPoolAllocationIndexChanged;

    public override IEnumerator OnPresentationStarted()
    {
        yield return base.OnPresentationStarted();
        // Strike collection changes call ForceRefresh directly, because AnyAftermathToShow reads
        // strike states that are not part of this snapshot.
        Snapshots.BombardmentAftermathSnapshot.PresentationDataChanged += Dirtyfy;
        Presentation.Presentation.PresentationAirStrikeReportController.AirStrikesCollectionChanged += ForceRefresh;
        Presentation.Presentation.PresentationArtilleryStrikeController.ArtilleryStrikesCollectionChanged += ForceRefresh;
    }

    public override void OnPresentationShuttingDown()
    {
        // Cleared so the first Refresh of a later presentation is forced.
        bombardmentAftermathInfoFrame = -1;
        Snapshots.BombardmentAftermathSnapshot.PresentationDataChanged -= Dirtyfy;
        Presentation.Presentation.PresentationAirStrikeReportController.AirStrikesCollectionChanged -= ForceRefresh;
        Presentation.Presentation.PresentationArtilleryStrikeController.ArtilleryStrikesCollectionChanged -= ForceRefresh;
        base.OnPresentationShuttingDown();
    }

    public override void OnLocalEmpireChange(int localEmpireIndex)
    {
        base.OnLocalEmpireChange(localEmpireIndex);
        // Which aftermaths concern the viewer depends on the local empire, so the selection is
        // cleared and the pins are reevaluated.
        SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
        Dirtyfy();
    }

    public override void OnCursorChange(Presentation.Cursor cursor)
    {
        base.OnCursorChange(cursor);
        SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
        Dirtyfy();
    }

    public override bool IsReadyForActivation()
    {
        return Snapshots.BombardmentAftermathSnapshot.HasBeenRefreshedSinceStarted;
    }

    protected override void PostLoadPin(Pin<BombardmentAftermathStack> pin)
    {
        base.PostLoadPin(pin);
        // Every pin of this subset is expected to be a BombardmentAftermathPin; another type would
        // make the subscriptions below throw.
        BombardmentAftermathPin bombardmentAftermathPin = pin as BombardmentAftermathPin;
        bombardmentAftermathPin.LeftClick += BombardmentAftermathPin_LeftClick;
        bombardmentAftermathPin.DismissPin += BombardmentAftermathPin_DismissPin;
    }

    protected override void PreUnloadPin(Pin<BombardmentAftermathStack> pin)
    {
        BombardmentAftermathPin bombardmentAftermathPin = pin as BombardmentAftermathPin;
        bombardmentAftermathPin.LeftClick -= BombardmentAftermathPin_LeftClick;
        bombardmentAftermathPin.DismissPin -= BombardmentAftermathPin_DismissPin;
        base.PreUnloadPin(pin);
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
    }

    protected override void OnPinShown(Pin<BombardmentAftermathStack> pin, bool instant)
    {
        base.OnPinShown(pin, instant);
    }

    protected override void Refresh()
    {
        bool forceRefresh = false;
        // A new frame means the aftermath details behind the stacks changed, even if the stack
        // array itself looks the same.
        if (bombardmentAftermathInfoFrame != Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathInfo.Frame)
        {
            forceRefresh = true;
            bombardmentAftermathInfoFrame = Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathInfo.Frame;
        }
        SetPresentationInfo(Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack, forceRefresh);
        // Runs after the pins are updated, so the selection is checked against the stack array
        // just applied.
        ResetSelectedStackIfDeprecated();
    }

    protected override bool PinMustBeShown(BombardmentAftermathStack bombardmentAftermathStack, int index)
    {
        // A negative pool allocation index marks an unused stack slot.
        if (bombardmentAftermathStack.PoolAllocationIndex < 0)
        {
            return false;
        }
        // The selected stack's pin is hidden.
        if (SelectedBombardmentAftermathStackPoolAllocationIndex == bombardmentAftermathStack.PoolAllocationIndex)
        {
            return false;
        }
        if (!AnyAftermathToShow(ref bombardmentAftermathStack))
        {
            return false;
        }
        Vector2 position5D = Vector2.zero;
        Vector3 position3D = Vector3.zero;
        float scale = 0f;
        PositioningUtils.ComputePinPositionData(bombardmentAftermathStack.TileIndex, CameraGraphicService.Camera, ref position3D, ref scale, ref position5D);
        Vector2 pinWidthHeight = defaultPinWidthAndHeightWithoutLine;
        // Adds the line height to the pin height, so a pin whose line still reaches the screen
        // stays visible. At scale 2 this adds 2250.
        pinWidthHeight.y += pinLineHeightFactor / scale;
        return PositioningUtils.IsPinInsideScreen(position5D, pinWidthHeight);
    }

    protected override void RefreshPinPosition(Pin<BombardmentAftermathStack> pin, int index)
    {
        // Casting through object converts the generic pin to its concrete type.
        BombardmentAftermathPin bombardmentAftermathPin = (BombardmentAftermathPin)(object)pin;
        Vector2 position5D = Vector2.zero;
        Vector3 position3D = Vector3.zero;
        float scale = 0f;
        PositioningUtils.ComputePinPositionData(pin.PresentationInfoRef.TileIndex, CameraGraphicService.Camera, ref position3D, ref scale, ref position5D);
        // The line and the offset are both divided by the same scale, so they shrink together as
        // the camera scale grows.
        bombardmentAftermathPin.PinLine.Height = pinLineHeightFactor / scale;
        float scaledOffset = offsetFactor / scale;
        position5D.x += scaledOffset;
        position5D.y -= scaledOffset;
        bombardmentAftermathPin.UITransform.Position2D = position5D;
    }

    protected override int ComputeRowIndex(BombardmentAftermathStack info, int index)
    {
        return WorldPosition.RowFromTileIndex(info.TileIndex);
    }

    /// <summary>
    /// Linear scan over the stack array, skipping free slots. The selection is cleared only if a
    /// stack was selected and none still carries its index.
    /// </summary>
    private void ResetSelectedStackIfDeprecated()
    {
        bool isSelectedStackAlive = false;
        int length = Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Length;
        for (int i = 0; i < length; i++)
        {
            ref BombardmentAftermathStack data = ref Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Data[i];
            if (data.PoolAllocationIndex >= 0 && data.PoolAllocationIndex == selectedBombardmentAftermathStackPoolAllocationIndex)
            {
                isSelectedStackAlive = true;
                break;
            }
        }
        if (selectedBombardmentAftermathStackPoolAllocationIndex >= 0 && !isSelectedStackAlive)
        {
            // Assigned through the property so the selection event and the refresh still run.
            SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
        }
    }

    /// <summary>
    /// Marks the windows dirty, re-runs every pin's visibility test with force so the newly
    /// selected pin hides and the previous one shows again, then marks this subset dirty.
    /// </summary>
    private void OnBombardmentAftermathSelected()
    {
        WindowsUtils.WindowsService.Dirtyfy();
        ForceRefresh();
        Dirtyfy();
    }

    private void ForceRefresh()
    {
        SetPresentationInfo(Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack, force: true);
    }

    private void BombardmentAftermathPin_LeftClick(BombardmentAftermathPin bombardmentAftermathPin)
    {
        // The cursor is reset before the selection is set. A cursor change through OnCursorChange
        // would clear the selection.
        Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(resetUnitDefinition: true);
        SelectedBombardmentAftermathStackPoolAllocationIndex = bombardmentAftermathPin.PresentationInfo.PoolAllocationIndex;
        Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref bombardmentAftermathPin.Stamp);
    }

    private void BombardmentAftermathPin_DismissPin(BombardmentAftermathPin bombardmentAftermathPin)
    {
        int poolAllocationIndex = bombardmentAftermathPin.PresentationInfo.PoolAllocationIndex;
        // Dismissing the selected stack also clears the selection.
        if (SelectedBombardmentAftermathStackPoolAllocationIndex == poolAllocationIndex)
        {
            SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
        }
        // If a notification banner refers to this stack, an order asks for it to be hidden.
        int notificationIndex = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBombardmentSufferedStack(poolAllocationIndex);
        if (notificationIndex >= 0)
        {
            Cyrotor.Mercury.Interop.OrderChangeNotificationStatus orderChangeNotificationStatus = new Cyrotor.Mercury.Interop.OrderChangeNotificationStatus();
            orderChangeNotificationStatus.NotificationId = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[notificationIndex].NotificationId;
            orderChangeNotificationStatus.NewStatus = NotificationStatus.Hidden;
            Cyrotor.Mercury.Interop.OrderChangeNotificationStatus order = orderChangeNotificationStatus;
            SandboxManager.PostOrder(order);
        }
        // Only the first AftermathAllocationIndexCount entries are valid, so exactly that many are
        // copied into a new array for the acknowledge order.
        int aftermathAllocationIndexCount = bombardmentAftermathPin.PresentationInfo.AftermathAllocationIndexCount;
        int[] aftermathAllocationIndexes = bombardmentAftermathPin.PresentationInfo.AftermathAllocationIndexes;
        Cyrotor.Mercury.Interop.OrderAcknowledgeBombardmentAftermath orderAcknowledgeBombardmentAftermath = new Cyrotor.Mercury.Interop.OrderAcknowledgeBombardmentAftermath();
        orderAcknowledgeBombardmentAftermath.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        orderAcknowledgeBombardmentAftermath.BombardmentAftermathPoolAllocationIndexes = new int[aftermathAllocationIndexCount];
        Array.Copy(aftermathAllocationIndexes, orderAcknowledgeBombardmentAftermath.BombardmentAftermathPoolAllocationIndexes, aftermathAllocationIndexCount);
        SandboxManager.PostOrder(orderAcknowledgeBombardmentAftermath);
    }

    /// <summary>
    /// Returns true at the first aftermath that concerns the local empire and whose strike is
    /// either no longer tracked or has reached its end state. Strikes still in progress therefore
    /// keep the pin hidden. An empty stack returns false.
    /// </summary>
    private bool AnyAftermathToShow(ref BombardmentAftermathStack bombardmentAftermathStack)
    {
        int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        int aftermathAllocationIndexCount = bombardmentAftermathStack.AftermathAllocationIndexCount;
        for (int i = 0; i < aftermathAllocationIndexCount; i++)
        {
            // Each stack entry is an index into the snapshot's BombardmentAftermathInfo array.
            ref BombardmentAftermathInfo data = ref Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathInfo.Data[bombardmentAftermathStack.AftermathAllocationIndexes[i]];
            if (!data.IsEmpireConcerned(empireIndex))
            {
                continue;
            }
            if (data.BombardmentType == DamageActionType.AirStrike || data.BombardmentType == DamageActionType.UnitIntercepted)
            {
                // Relies on enum order: any state at or after AirStrikeReinjectedAtDestination
                // counts as finished.
                if (!Presentation.Presentation.PresentationAirStrikeReportController.TryGetAirStrike(data.StrikeGUID, out var airStrike) || (AirStrikeState)airStrike.CurrentAirStrikeState >= AirStrikeState.AirStrikeReinjectedAtDestination)
                {
                    return true;
                }
            }
            else if (data.BombardmentType == DamageActionType.Artillery)
            {
                // Relies on enum order: any state at or after ArtilleryStrikeEnd counts as
                // finished.
                if (!Presentation.Presentation.PresentationArtilleryStrikeController.TryGetArtilleryStrike(data.StrikeGUID, out var artilleryStrike) || (ArtilleryStrikeState)artilleryStrike.CurrentArtilleryStrikeState >= ArtilleryStrikeState.ArtilleryStrikeEnd)
                {
                    return true;
                }
            }
            else
            {
                // An unknown bombardment type is logged and skipped. It never makes the pin show.
                Diagnostics.LogError($"Invalid type for BombardmentAftermathInfo {data.BombardmentType} (GUID={data.StrikeGUID}).");
            }
        }
        return false;
    }
}
