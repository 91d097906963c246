/*
 * Drives the tier navigation strip: one toggle blip per tier plus previous and next buttons, all
 * reporting a requested tier through TierSelected. allBlips leaves slot 0 empty, so a blip's array
 * index equals its tier index and tier 0 has no blip. DoReserveItems must run first, because it
 * creates and wires the blips that SelectTier and ReleaseItems walk.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using System;
using UnityEngine;
using Cyrotor.UI.Layouts;
using System.Collections;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
public class ReligionTenetsScreen_TierSelector : UIComponent
{
public Action<int> TierSelected;

[SerializeField]
private UITransform backgroundGroup;

[SerializeField]
private UITable1D blipsTable;

[SerializeField]
private UIToggle blipSample;

[NonSerialized]
private UIToggle[] allBlips;

[SerializeField]
private UITransform nextPreviousGroup;

[SerializeField]
private UILabel[] tierLabels;

[SerializeField]
private UIButton nextButton;

[SerializeField]
private UIButton previousButton;

/// <summary>
/// Stays at -1 until the first SelectTier.
/// </summary>
private int lastSelectedTier = -1;

public int TierIndex
{
get
{
return lastSelectedTier;
}
}

/// <summary>
/// Counts the empty slot 0, so it equals the snapshot's tier count.
/// </summary>
public int NumberOfTiers
{
get
{
return allBlips?.Length ?? 0;
}
}

public System.Collections.IEnumerator DoReserveItems()
{
int numberOfTiers = Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Length;
int numberOfItems = numberOfTiers - 1;
yield return blipsTable.UITransform.DoReserveChildren(numberOfItems, blipSample.transform, "Blip Unbound");
allBlips = new UIToggle[numberOfTiers];
Array.Copy(blipsTable.GetComponentsInChildren<UIToggle>(), 0, allBlips, 1, numberOfItems);

int allBlipsLenght = allBlips?.Length ?? 0;
for (int blipIndex = 1; blipIndex < allBlipsLenght; blipIndex++)
{
UIToggle blip = allBlips[blipIndex];
blip.Switch += ReligionTenetsScreen_TierSelector_Switch;

UITooltip tooltip = blip.GetTooltip();
if (tooltip != null)
{
tooltip.Message = Utils.TextUtils.Localize("%ReligionTenetsScreenBlipsDescription", blipIndex);
}
}

// The strip height adds margins, spacings and blip heights. For example, 3 blips with margin 5,
// spacing 4 and height 20 give 10 + 8 + 60 = 78; the next/previous group height and the background
// offset are then added.
float wrapH = 2f * blipsTable.Margin + (float)(numberOfItems - 1) * blipsTable.Spacing + (float)numberOfItems * blipSample.UITransform.Height;
float npH = nextPreviousGroup.Height;
UITransform.Height = (Mathf.Max(wrapH + npH) + backgroundGroup.Y);
}

public void ReleaseItems()
{
int allBlipsLenght = allBlips?.Length ?? 0;
for (int blipIndex = 1; blipIndex < allBlipsLenght; blipIndex++)
{
allBlips[blipIndex].Switch -= ReligionTenetsScreen_TierSelector_Switch;
}
}

public void SelectTier(int tierIndex)
{
int allBlipsLenght = allBlips?.Length ?? 0;
for (int blipIndex = 1; blipIndex < allBlipsLenght; blipIndex++)
{
allBlips[blipIndex].State = (tierIndex == blipIndex);
}

// Each button is enabled only when the neighbouring tier has a blip. With 4 tiers, next stops at
// tier 3 and previous stops at tier 1.
nextButton.UITransform.InteractiveSelf = tierIndex < allBlipsLenght - 1;
UITooltip tooltip = nextButton.GetTooltip();
if (tooltip != null)
{
tooltip.Message = (nextButton.UITransform.InteractiveSelf) ? Utils.TextUtils.Localize("%ReligionTenetsScreenBlipsDescription", tierIndex + 1) : string.Empty;
}

previousButton.UITransform.InteractiveSelf = tierIndex > 1;
tooltip = previousButton.GetTooltip();
if (tooltip != null)
{
tooltip.Message = (previousButton.UITransform.InteractiveSelf) ? Utils.TextUtils.Localize("%ReligionTenetsScreenBlipsDescription", tierIndex - 1) : string.Empty;
}

lastSelectedTier = tierIndex;

int tiersLenght = tierLabels?.Length ?? 0;
for (int i = 0; i < tiersLenght; i++)
{
tierLabels[i].Text = tierIndex.ToString();
}
}

public void SetBlibsTableInterative(bool active)
{
blipsTable.UITransform.InteractiveSelf = active;
}

protected override void Load()
{
nextButton.LoadIfNecessary();
previousButton.LoadIfNecessary();

base.Load();

nextButton.LeftClick += NextButton_LeftClick;
previousButton.LeftClick += PreviousButton_LeftClick;
}

protected override void Unload()
{
nextButton.LeftClick -= NextButton_LeftClick;
previousButton.LeftClick -= PreviousButton_LeftClick;

base.Unload();
}

private void ReligionTenetsScreen_TierSelector_Switch(IUIToggle source, bool state)
{
// Fires on both switching on and switching off, reporting the blip's slot index as the tier.
TierSelected?.Invoke(Array.IndexOf(allBlips, source));
}

private void PreviousButton_LeftClick(IUIButton source)
{
// Relies on SelectTier having disabled this button at the lowest tier to keep the requested index
// in range.
TierSelected?.Invoke(lastSelectedTier - 1);
}

private void NextButton_LeftClick(IUIButton source)
{
TierSelected?.Invoke(lastSelectedTier + 1);
}
}
}
