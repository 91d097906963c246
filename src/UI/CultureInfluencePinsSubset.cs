/*
 * Shows culture influence pins per territory, using the society cursor snapshot. While the cursor
 * is on a territory, only that territory's pin can show, and one shared panel attaches to it.
 * Otherwise every territory that passes the filters shows a pin. The panel is found or created
 * under pinsWindow.TempParent after load and released before unload. Refresh moves the panel when
 * the cursor territory changes and forces a full pin update on that change.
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
public class CultureInfluencePinsSubset : BeliefInfluencePinSubset
{
    [SerializeField]
    private PrefabReference cultureInfluencePinPanelPrefab;

    [NonSerialized]
    private CultureInfluencePin_Panel cultureInfluencePinPanel;

    public override bool IsReadyForActivation()
    {
        return Snapshots.SocietyCursorSnapshot.HasBeenRefreshedSinceStarted;
    }

    protected override IEnumerator DoPostLoad()
    {
        yield return base.DoPostLoad();
        // An existing panel under TempParent is reused. The prefab is instantiated only if none
        // exists.
        if (cultureInfluencePinPanel == null)
        {
            cultureInfluencePinPanel = pinsWindow.TempParent.GetComponentInChildren<CultureInfluencePin_Panel>();
            if (cultureInfluencePinPanel == null)
            {
                cultureInfluencePinPanel = pinsWindow.TempParent.InstantiateChild(cultureInfluencePinPanelPrefab.Transform).GetComponent<CultureInfluencePin_Panel>();
            }
        }
    }

    protected override void PreUnload()
    {
        // Only the reference is dropped; the panel object stays under TempParent and is found
        // again on the next load.
        cultureInfluencePinPanel = null;
        base.PreUnload();
    }

    protected override void RegisterSnapshots()
    {
        Snapshots.SocietyCursorSnapshot.PresentationDataChanged += Dirtyfy;
    }

    protected override void UnregisterSnapshots()
    {
        Snapshots.SocietyCursorSnapshot.PresentationDataChanged -= Dirtyfy;
    }

    protected override bool PinMustBeShown(TerritoryBeliefInfo info, int index)
    {
        int territoryIndex = Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
        // A negative cursor territory index means no territory is selected, so no territory is
        // filtered out here.
        if (territoryIndex >= 0 && territoryIndex != index)
        {
            return false;
        }
        if (!base.PinMustBeShown(info, index))
        {
            return false;
        }
        // A pin needs either an influencer belief, or an owner belief index in the range 0 to
        // NumberOfMajorEmpires - 1. Otherwise there is nothing to show.
        if (info.InfluencerBeliefIndex < 0 && (info.OwnerBeliefIndex < 0 || info.OwnerBeliefIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires))
        {
            return false;
        }
        return true;
    }

    protected override void OnPinShown(Pin<TerritoryBeliefInfo> pin, bool instant)
    {
        base.OnPinShown(pin, instant);
        int territoryIndex = Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
        // A pin that appears for the cursor's territory gets the panel, which covers pins shown
        // after the selection change was handled in Refresh.
        if ((pin as CultureInfluencePin).PresentationInfoIndex == territoryIndex)
        {
            cultureInfluencePinPanel.AttachTo((CultureInfluencePin)(object)pin, instant);
        }
    }

    protected override void OnPinHidden(Pin<TerritoryBeliefInfo> pin, bool instant)
    {
        // The panel is detached only from the pin it is actually on.
        if (cultureInfluencePinPanel.AttachedPin == pin)
        {
            cultureInfluencePinPanel.DetachIfNecessary(instant);
        }
        base.OnPinHidden(pin, instant);
    }

    protected override void Refresh()
    {
        bool hasSelectionChanged = false;
        int territoryIndex = Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
        if (lastTerritoryIndex != territoryIndex)
        {
            if (territoryIndex >= 0)
            {
                // The pins array is indexed by territory index. A slot may hold no pin yet, and
                // then OnPinShown attaches the panel later.
                CultureInfluencePin cultureInfluencePin = pins.Data[territoryIndex] as CultureInfluencePin;
                if (cultureInfluencePin != null)
                {
                    cultureInfluencePinPanel.AttachTo(cultureInfluencePin, instant: false);
                }
            }
            else
            {
                cultureInfluencePinPanel.DetachIfNecessary(instant: false);
            }
            lastTerritoryIndex = territoryIndex;
            hasSelectionChanged = true;
        }
        cultureInfluencePinPanel.Dirtyfy();
        // Forced on a selection change so every pin is re-tested against the new one-territory
        // filter.
        SetPresentationInfo(Snapshots.SocietyCursorSnapshot.PresentationData.BeliefInfoPerTerritory, hasSelectionChanged);
    }
}
