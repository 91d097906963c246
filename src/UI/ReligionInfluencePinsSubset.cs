/*
 * Shows religion influence pins per territory, using the religion cursor snapshot. While the
 * cursor is on a territory, only that territory's pin can show, with a shared panel attached. The
 * panel is found or created under pinsWindow.TempParent after load and released before unload.
 * Refresh forces a full pin update when the selected territory changes, or when the game
 * snapshot's diocese or religion frame changes.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

[Serializable]
public class ReligionInfluencePinsSubset : BeliefInfluencePinSubset
{
    /// <summary>
    /// Last DioceseInfo frame seen by Refresh. -1 forces the next update.
    /// </summary>
    private int lastDiocesesFrame = -1;

    /// <summary>
    /// Last ReligionInfo frame seen by Refresh.
    /// </summary>
    private int lastReligionsFrame = -1;

    [SerializeField]
    private PrefabReference religionInfluencePinPanelPrefab;

    [NonSerialized]
    private ReligionInfluencePin_Panel religionInfluencePinPanel;

    public override bool IsReadyForActivation()
    {
        // All three snapshots feed Refresh and the pin filter, so activation waits until each has
        // been refreshed.
        if (Snapshots.ReligionSnapshot.HasBeenRefreshedSinceStarted && Snapshots.ReligionCursorSnapshot.HasBeenRefreshedSinceStarted)
        {
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }
        return false;
    }

    protected override IEnumerator DoPostLoad()
    {
        yield return base.DoPostLoad();
        if (religionInfluencePinPanel == null)
        {
            religionInfluencePinPanel = pinsWindow.TempParent.GetComponentInChildren<ReligionInfluencePin_Panel>();
            if (religionInfluencePinPanel == null)
            {
                religionInfluencePinPanel = pinsWindow.TempParent.InstantiateChild(religionInfluencePinPanelPrefab.Transform).GetComponent<ReligionInfluencePin_Panel>();
            }
        }
    }

    protected override void PreUnload()
    {
        religionInfluencePinPanel = null;
        base.PreUnload();
    }

    protected override void RegisterSnapshots()
    {
        Snapshots.ReligionSnapshot.PresentationDataChanged += Dirtyfy;
        Snapshots.ReligionCursorSnapshot.PresentationDataChanged += Dirtyfy;
        // The game snapshot is watched because Refresh compares its diocese and religion frames.
        Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
    }

    protected override void UnregisterSnapshots()
    {
        Snapshots.ReligionSnapshot.PresentationDataChanged -= Dirtyfy;
        Snapshots.ReligionCursorSnapshot.PresentationDataChanged -= Dirtyfy;
        Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
    }

    protected override void OnActivated()
    {
        // Resetting the diocese frame makes the first Refresh after activation force a full pin
        // update.
        lastDiocesesFrame = -1;
        base.OnActivated();
    }

    protected override bool PinMustBeShown(TerritoryBeliefInfo info, int index)
    {
        int territoryIndex = Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex;
        // While a territory is selected, every other territory's pin is hidden. A negative index
        // selects none.
        if (territoryIndex >= 0 && territoryIndex != index)
        {
            return false;
        }
        return base.PinMustBeShown(info, index);
    }

    protected override void OnPinShown(Pin<TerritoryBeliefInfo> pin, bool instant)
    {
        base.OnPinShown(pin, instant);
        int territoryIndex = Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex;
        // A pin that appears for the cursor's territory gets the panel, in case it was missing
        // when Refresh handled the selection change.
        if ((pin as ReligionInfluencePin).PresentationInfoIndex == territoryIndex)
        {
            religionInfluencePinPanel.AttachTo((ReligionInfluencePin)(object)pin, instant);
        }
    }

    protected override void OnPinHidden(Pin<TerritoryBeliefInfo> pin, bool instant)
    {
        if (religionInfluencePinPanel.AttachedPin == pin)
        {
            religionInfluencePinPanel.DetachIfNecessary(instant);
        }
        base.OnPinHidden(pin, instant);
    }

    protected override void Refresh()
    {
        bool needsRefresh = false;
        int territoryIndex = Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex;
        if (lastTerritoryIndex != territoryIndex)
        {
            if (territoryIndex >= 0)
            {
                // The pins array is indexed by territory index. An empty slot leaves the attaching
                // to OnPinShown.
                ReligionInfluencePin religionInfluencePin = pins.Data[territoryIndex] as ReligionInfluencePin;
                if (religionInfluencePin != null)
                {
                    religionInfluencePinPanel.AttachTo(religionInfluencePin, instant: false);
                }
            }
            else
            {
                religionInfluencePinPanel.DetachIfNecessary(instant: false);
            }
            lastTerritoryIndex = territoryIndex;
            needsRefresh = true;
        }
        // Marked dirty on every Refresh, whether or not the selection changed.
        religionInfluencePinPanel.Dirtyfy();
        // A change in either frame means diocese or religion data changed, so the pins are fully
        // updated even if the cursor has not moved.
        int diocesesFrame = Snapshots.GameSnapshot.PresentationData.DioceseInfo.Frame;
        if (lastDiocesesFrame != diocesesFrame)
        {
            lastDiocesesFrame = diocesesFrame;
            needsRefresh = true;
        }
        int religionsFrame = Snapshots.GameSnapshot.PresentationData.ReligionInfo.Frame;
        if (lastReligionsFrame != religionsFrame)
        {
            lastReligionsFrame = religionsFrame;
            needsRefresh = true;
        }
        SetPresentationInfo(Snapshots.ReligionCursorSnapshot.PresentationData.BeliefInfoPerTerritory, needsRefresh);
    }
}
