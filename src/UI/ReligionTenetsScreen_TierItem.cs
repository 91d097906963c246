/*
 * Lays out the tenets of one tier as pooled cards in a 2D table inside a scroll view, and keeps
 * those cards in step with the religion snapshots. Load measures the sample card to find how many
 * cards fit on a line; ComputeTierHeight uses that count, and Load also prepares the pool. Bind
 * takes a card from the pool for each tenet of the tier and records it by tenet index. Refresh and
 * SelectTenet work over that record, and Unbind returns every card to the pool.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Cyrotor.Mercury.UI
{
public class ReligionTenetsScreen_TierItem : UIShowable
{
[SerializeField]
private UIScrollView scrollView;

[SerializeField]
private UITable2D tenetItemsTable;

[SerializeField]
private ReligionTenetsScreen_TenetItem tenetItemSample;

private Pool<ReligionTenetsScreen_TenetItem> tenetItemsPool;

private Vector2 tenetItemWidthHeight = Vector2.zero;

private int maxNumberOfItemsPerLine = -1;

private Dictionary<int, ReligionTenetsScreen_TenetItem> currentTenetItemsPerTenetIndex = new Dictionary<int, ReligionTenetsScreen_TenetItem>();

public int TierIndex
{
get;
private set;
}

 = -1;

protected override bool InitialVisibility
{
get
{
return false;
}
}

public System.Collections.IEnumerator DoReserveItems(int number)
{
yield return tenetItemsPool.DoReserveItems(number);
}

/// <summary>
/// Needs Load to have set a per-line count of at least one. Lines are rounded up: 7 tenets at 4 per
/// line give 2 lines, so the height adds one spacing and two item heights to the margins, then
/// clamps the total to the scroll view's range.
/// </summary>
public float ComputeTierHeight(int numberOfTenets)
{
float tierHeight = 0f + (scrollView.TopMargin + scrollView.BottomMargin);
int numberOfLines = numberOfTenets / maxNumberOfItemsPerLine;
if (numberOfTenets % maxNumberOfItemsPerLine > 0)
{
numberOfLines++;
}

return Mathf.Clamp(tierHeight + tenetItemsTable.VerticalMargin * 2f + tenetItemsTable.VerticalSpacing * (float)(numberOfLines - 1) + tenetItemWidthHeight.y * (float)numberOfLines, scrollView.MinHeight, scrollView.MaxHeight);
}

public void Bind(int tierIndex, Action<int> tenetSelected)
{
TierIndex = tierIndex;

TenetTierInfo tenetTierInfo = Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Data[tierIndex];

ref ArrayWithFrame<TenetInfo> tenetInfos = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;

int tenetInfosLenght = tenetInfos.Length;
int count = 0;
ReligionTenetsScreen_TenetItem tenetItem;
ReligionFailureFlags failureFlags;
for (int tenetInfoIndex = 0; tenetInfoIndex < tenetInfosLenght; tenetInfoIndex++)
{
ref TenetInfo tenetInfo = ref tenetInfos.Data[tenetInfoIndex];
if (tenetInfo.TierIndex == tierIndex)
{
tenetItem = tenetItemsPool.GetOrCreateItem();
tenetItem.Bind(ref tenetInfo, tenetInfoIndex, tenetSelected);
failureFlags = Snapshots.ReligionUISnapshot.PresentationData.CanChooseTenetFailureFlagsByTenetIndex[tenetInfoIndex];
tenetItem.Refresh(ref tenetInfo, failureFlags, true);

// Sibling order follows the tenet array order of this tier's tenets.
tenetItem.transform.SetSiblingIndex(count++);

tenetItem.UITransform.VisibleSelf = true;
// Adding an index that is already recorded throws, so a tier must be unbound before it is bound
// again.
currentTenetItemsPerTenetIndex.Add(tenetInfoIndex, tenetItem);
}
}
}

public void Unbind()
{
foreach (var kp in currentTenetItemsPerTenetIndex)
{
kp.Value.UITransform.VisibleSelf = false;

kp.Value.Unbind();
tenetItemsPool.ReleaseItem(kp.Value);
}
currentTenetItemsPerTenetIndex.Clear();

TierIndex = -1;
}

public void SelectTenet(int tenetIndex)
{
foreach (var kp in currentTenetItemsPerTenetIndex)
{
// Passing an index that is not in this tier, such as -1, turns every card off.
kp.Value.State = (kp.Value.TenetIndex == tenetIndex);
}
}

public void Refresh()
{
ReligionTenetsScreen_TenetItem tenetItem;
ReligionFailureFlags failureFlags;
foreach (var kp in currentTenetItemsPerTenetIndex)
{
tenetItem = kp.Value;
ref TenetInfo tenetInfo = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo.Data[kp.Key];
failureFlags = Snapshots.ReligionUISnapshot.PresentationData.CanChooseTenetFailureFlagsByTenetIndex[kp.Key];
tenetItem.Refresh(ref tenetInfo, failureFlags, false);
}
}

/// <summary>
/// Sets the pivot animation to start one pivot unit away from its end value. Upward gives Min = Max
/// - 1; otherwise Min = Max + 1.
/// </summary>
public void SetupShowAnimator(bool upward)
{
IUIAnimationItem<float> iUIAnimationItem = ShowAnimator.FindItem<float>(ItemIdentifiers.PivotYPercent);
if (iUIAnimationItem != null)
{
iUIAnimationItem.Min = iUIAnimationItem.Max + (upward ? (-1f) : 1f);
}
}

public void SetupHideAnimator(bool upward)
{
SetupShowAnimator(!upward);
}

protected override void Load()
{
tenetItemSample.LoadIfNecessary();
tenetItemsTable.LoadIfNecessary();

base.Load();

tenetItemWidthHeight = tenetItemSample.UITransform.WidthHeight;

float width = tenetItemsTable.UITransform.Width;

float horizontalMargin = tenetItemsTable.HorizontalMargin;
float horizontalSpacing = tenetItemsTable.HorizontalSpacing;
float itemW = tenetItemWidthHeight.x;

// Solves n*itemW + (n-1)*spacing + 2*margin <= width for n. For example, width 500, margin 10,
// spacing 20 and item width 100 give 500 / 120 = 4.16, floored to 4.
float exactNumberOfItemsPerLine = (width - 2f * horizontalMargin + horizontalSpacing) / (horizontalSpacing + itemW);
maxNumberOfItemsPerLine = Mathf.FloorToInt(exactNumberOfItemsPerLine);

tenetItemsPool.Load(tenetItemsTable.UITransform, tenetItemSample, LoadTenetItem, UnloadTenetItem);
}

protected override void Unload()
{
tenetItemsPool.Unload();

base.Unload();
}

private void LoadTenetItem(ReligionTenetsScreen_TenetItem item)
{
item.UITransform.VisibleSelf = false; // hidden when spawned
}

private void UnloadTenetItem(ReligionTenetsScreen_TenetItem item)
{
}
}
}
