/*
 * Shows a banner of era stars that are close to their next threshold, with one pooled item per
 * star definition and level. Refresh walks the current empire's era star array and reuses or
 * inserts an item for each star that qualifies. It keeps the items ordered by progress and fades
 * out any item not stamped with the array's frame. A faded item goes back to the pool when it
 * reaches Hidden. PostLoad sets up the pool and the empire banner subscription, and PreUnload
 * undoes them. The window's height follows the items table, and its top margin follows the empire
 * banner's bottom.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class EraStarCompletionBanner : GameWindow
{
	private const int NumberOfItemsToReserve = 8;

	[SerializeField]
	private Cyrotor.UI.UITransform itemsTable;

	[SerializeField]
	private EraStarCompletionBanner_Item itemSample;

	private Pool<EraStarCompletionBanner_Item> itemsPool;

	/// <summary>
	/// Fraction of the way from the previous threshold to the next at which a star enters the
	/// banner; with thresholds 10 and 20, that is a score of 17.
	/// </summary>
	private float minimumCompletion = 0.7f;

	/// <summary>
	/// Bound items in descending ScorePercent order; insertion keeps each item's list index equal
	/// to its sibling index under itemsTable.
	/// </summary>
	private List<EraStarCompletionBanner_Item> currentItems = new List<EraStarCompletionBanner_Item>();

	/// <summary>
	/// Refresh returns early when this equals the era star array's Frame.
	/// </summary>
	private int lastUpdateFrame = -1;

	public override IEnumerator OnPresentationStarted()
	{
		yield return base.OnPresentationStarted();
		// -1 can never equal a real frame, so the first Refresh after the presentation starts is
		// never skipped.
		lastUpdateFrame = -1;
		// Each change to the game snapshot's presentation data now calls Dirtyfy.
		Snapshots.GameSnapshot.PresentationDataChanged += base.Dirtyfy;
	}

	public override void OnPresentationShuttingDown()
	{
		Snapshots.GameSnapshot.PresentationDataChanged -= base.Dirtyfy;
		base.OnPresentationShuttingDown();
	}

	protected override void Load()
	{
		itemsTable.LoadIfNecessary();
		base.Load();
		itemsTable.PositionOrSizeChange += ItemsTable_PositionOrSizeChange;
	}

	protected override void Unload()
	{
		itemsTable.PositionOrSizeChange -= ItemsTable_PositionOrSizeChange;
		base.Unload();
	}

	protected override IEnumerator PostLoad()
	{
		yield return base.PostLoad();
		// The loaded and unloaded callbacks attach and detach the handler that returns hidden
		// items to the pool.
		itemsPool.Load(itemsTable, itemSample, OnItemLoaded, OnItemUnloaded);
		itemsPool.ReserveItems(8);
		WindowsUtils.GetWindow<EmpireBanner>().BottomPositionChange += EmpireBanner_BottomPositionChange;
	}

	protected override void PreUnload()
	{
		WindowsUtils.GetWindow<EmpireBanner>().BottomPositionChange -= EmpireBanner_BottomPositionChange;
		// Every item still bound is unbound and released before the pool itself is unloaded.
		int i = 0;
		for (int itemCount = currentItems?.Count ?? 0; i < itemCount; i++)
		{
			currentItems[i].Unbind();
			itemsPool.ReleaseItem(currentItems[i]);
		}
		currentItems.Clear();
		itemsPool.Unload();
		base.PreUnload();
	}

	protected override void Refresh()
	{
		EmpireInfo currentEmpireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
		ArrayWithFrame<EraStarInfo> eraStarInfo = currentEmpireInfo.EraStarInfo;
		if (lastUpdateFrame == eraStarInfo.Frame)
		{
			return;
		}
		int i = 0;
		for (int length = eraStarInfo.Length; i < length; i++)
		{
			ref EraStarInfo eraStar = ref eraStarInfo.Data[i];
			// Slots with a negative PoolAllocationIndex are skipped.
			if (eraStar.PoolAllocationIndex < 0)
			{
				continue;
			}
			Cyrotor.FixedPoint previousThreshold = Utils.GameUtils.EraStars.FindPreviousThreshold(ref eraStar);
			Cyrotor.FixedPoint nextThreshold = Utils.GameUtils.EraStars.FindNextThreshold(ref eraStar);
			// If the previous threshold is not below the next one, progress stays at One and no
			// division happens.
			Cyrotor.FixedPoint progress = Cyrotor.FixedPoint.One;
			if (previousThreshold < nextThreshold)
			{
				progress = Cyrotor.FixedPoint.Clamp((eraStar.Score - previousThreshold) / (nextThreshold - previousThreshold), Cyrotor.FixedPoint.Zero, Cyrotor.FixedPoint.One);
			}
			// A star qualifies at 70% progress or when it is exactly one point short. It also
			// needs a non-zero score and a level below the threshold count. With thresholds 0 and
			// 3 and a score of 2, progress is about 0.67 but the star still shows.
			if ((progress >= minimumCompletion || nextThreshold - eraStar.Score == Cyrotor.FixedPoint.One) && eraStar.Score != Cyrotor.FixedPoint.Zero && eraStar.Level < eraStar.Thresholds.Length)
			{
				EraStarCompletionBanner_Item starItem = null;
				int insertIndex;
				// Returns the index of an existing item for this name and level; otherwise it
				// returns -1 and insertIndex says where the new item goes.
				int itemIndex = ItemIndexOfOrBestSiblingIndex(eraStar.EraStarDefinitionName, eraStar.Level, progress, out insertIndex);
				if (itemIndex >= 0)
				{
					starItem = currentItems[itemIndex];
				}
				else
				{
					starItem = itemsPool.GetOrCreateItem();
					starItem.Bind(ref eraStar);
					// The sibling index and the list position are set to the same value, so
					// on-screen order matches currentItems.
					starItem.transform.SetSiblingIndex(insertIndex);
					currentItems.Insert(insertIndex, starItem);
					starItem.Show(instant: false);
				}
				// Stamps the item with this frame unless it is already full and idle; the hide
				// pass below depends on that stamp.
				starItem.Refresh(ref eraStar, progress, eraStarInfo.Frame, instant: false);
			}
			// Items left from lower levels of the same star are driven to full progress, which
			// starts their unlock animation. The walk stops at the first level that has no item.
			for (int lowerLevel = eraStar.Level - 1; lowerLevel >= 0; lowerLevel--)
			{
				EraStarCompletionBanner_Item lowerLevelItem = null;
				int lowerItemIndex = ItemIndexOf(eraStar.EraStarDefinitionName, lowerLevel);
				if (lowerItemIndex >= 0)
				{
					lowerLevelItem = currentItems[lowerItemIndex];
					lowerLevelItem.Refresh(ref eraStar, Cyrotor.FixedPoint.One, eraStarInfo.Frame);
					continue;
				}
				break;
			}
		}
		int j = 0;
		for (int itemCount = currentItems?.Count ?? 0; j < itemCount; j++)
		{
			EraStarCompletionBanner_Item bannerItem = currentItems[j];
			// Items not stamped this frame start fading out; they are removed from currentItems
			// later, in Item_VisiblityChange.
			if (bannerItem.LastUpdateFrame != eraStarInfo.Frame && bannerItem.Shown)
			{
				bannerItem.Hide(instant: false);
			}
		}
		RefreshStampTags(currentEmpireInfo);
	}

	private void RefreshStampTags(EmpireInfo empireInfo)
	{
		// Picks the help layer tag by whether the empire is in era index 0.
		StampUtils.RefreshTagsIfLoaded(ref base.Stamp, (empireInfo.EraIndex == 0) ? HelpLayerTags.ZeroTag : HelpLayerTags.NotZeroTag);
	}

	/// <summary>
	/// Linear search by definition name and level; returns -1 when nothing matches.
	/// </summary>
	private int ItemIndexOf(Cyrotor.StaticString eraStarDefinitonName, int level)
	{
		int i = 0;
		for (int itemCount = currentItems?.Count ?? 0; i < itemCount; i++)
		{
			EraStarCompletionBanner_Item candidateItem = currentItems[i];
			if (candidateItem.EraStarDefinitionName == eraStarDefinitonName && candidateItem.EraStarLevel == level)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// On a match, returns the index at once, and bestSiblingIndex is then not meaningful.
	/// Otherwise bestSiblingIndex ends one past the last item whose ScorePercent is at least the
	/// new one. Example: with percents 0.9, 0.8, 0.75, a new 0.8 gets index 2.
	/// </summary>
	private int ItemIndexOfOrBestSiblingIndex(Cyrotor.StaticString eraStarDefinitonName, int level, Cyrotor.FixedPoint scorePercent, out int bestSiblingIndex)
	{
		bestSiblingIndex = 0;
		int i = 0;
		for (int itemCount = currentItems?.Count ?? 0; i < itemCount; i++)
		{
			EraStarCompletionBanner_Item candidateItem = currentItems[i];
			if (candidateItem.EraStarDefinitionName == eraStarDefinitonName && candidateItem.EraStarLevel == level)
			{
				return i;
			}
			if (candidateItem.ScorePercent >= scorePercent)
			{
				bestSiblingIndex = i + 1;
			}
		}
		return -1;
	}

	private void OnItemLoaded(EraStarCompletionBanner_Item item)
	{
		item.VisibilityChange += Item_VisiblityChange;
	}

	private void OnItemUnloaded(EraStarCompletionBanner_Item item)
	{
		item.VisibilityChange -= Item_VisiblityChange;
	}

	private void Item_VisiblityChange(Cyrotor.UI.UIAbstractShowable source, Cyrotor.UI.UIAbstractShowable.VisibilityState oldState, Cyrotor.UI.UIAbstractShowable.VisibilityState newState)
	{
		EraStarCompletionBanner_Item changedItem = (EraStarCompletionBanner_Item)(object)source;
		// Returns early when the cast item is null.
		if (changedItem == null)
		{
			return;
		}
		switch (newState)
		{
		case Cyrotor.UI.UIAbstractShowable.VisibilityState.Hidden:
			// On Hidden, the item leaves the list, is unbound, is moved to the last sibling so
			// list and sibling order still match, and goes back to the pool.
			currentItems.Remove(changedItem);
			changedItem.Unbind();
			changedItem.transform.SetAsLastSibling();
			itemsPool.ReleaseItem(changedItem);
			break;
		case Cyrotor.UI.UIAbstractShowable.VisibilityState.Hiding:
		case Cyrotor.UI.UIAbstractShowable.VisibilityState.Showing:
		case Cyrotor.UI.UIAbstractShowable.VisibilityState.Shown:
			break;
		}
	}

	private void ItemsTable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
	{
		if (sizeChanged)
		{
			// The banner grows and shrinks with its items table.
			UITransform.Height = itemsTable.Height;
		}
	}

	private void EmpireBanner_BottomPositionChange(float bottomPosition)
	{
		Cyrotor.UI.UIBorderAnchor topAnchor = UITransform.TopAnchor;
		// The anchor is written only when the margin differs from the empire banner's bottom.
		if (topAnchor.Margin != bottomPosition)
		{
			UITransform.TopAnchor = topAnchor.SetMargin(bottomPosition);
		}
	}
}
