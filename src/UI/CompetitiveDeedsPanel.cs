/*
 * Shows the player's competitive deeds in a scrollable list, using pooled item widgets, and keeps
 * a count and a localized line for the deeds the local empire has won. Refresh calls RefreshItems,
 * which walks the fame snapshot's deed array once. It fills currentCompetitiveDeedItems in display
 * order, reusing any bound item whose deed identity still matches, then returns the unused tail to
 * the pool. The panel listens to PresentationDataChanged only from OnBeginShow to OnBeginHide. A
 * focus request set through SetNextFocusedCompetitiveDeedIndex is used by the next Refresh and
 * then cleared.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Framework.Localization;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using System.Collections.Generic;
	using UnityEngine;
	using Cyrotor.Mercury.Data.Simulation;

	public class CompetitiveDeedsPanel : UIPanel
	{
		#region Serialized fields

		[SerializeField]
		private UIScrollView scrollview = null;

		[SerializeField]
		private UILabel numberOfDeedsCount = null;

		[SerializeField]
		private UILabel numberOfDeedsDescription = null;

		[SerializeField]
		private UITransform competitiveDeedItemsGroup = null;

		[SerializeField]
		private UITable2D competitiveDeedTable = null;

		[SerializeField]
		private CompetitiveDeedsPanel_Item competitiveDeedItemSample = null;

		#endregion

		#region Private fields

		/// <summary>
		/// Display order of the bound items. While RefreshItems runs, indices below its running
		/// count are already placed for this pass, and reused items leave null slots behind them
		/// until ReleaseItems trims the list.
		/// </summary>
		private List<CompetitiveDeedsPanel_Item> currentCompetitiveDeedItems = new List<CompetitiveDeedsPanel_Item>();

		private Pool<CompetitiveDeedsPanel_Item> competitiveDeedItemsPool;

		[SerializeField]
		private UIButton closeButton = null;

		/// <summary>
		/// Scratch set of definition names already turned into items during one RefreshItems pass.
		/// It is cleared at the start of each pass and kept as a field so it can be reused.
		/// </summary>
		private HashSet<StaticString> workingCompetitiveDeedsHandled = new HashSet<StaticString>();
		/// <summary>
		/// Deed array index to scroll to on the next Refresh; -1 means no request is pending.
		/// </summary>
		private int nextFocusedCompetitiveDeedIndex = -1;

        #endregion

        #region Public methods

        public void OnPresentationStarted()
        {
            // Pre-allocates one pooled item per deed entry in the snapshot, which is the most one
            // pass can normally need.
            competitiveDeedItemsPool.ReserveItems(Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Length);
		}

		public void OnPresentationShuttingDown()
		{
			// Starting at 0 unbinds and returns every current item to the pool and empties the
			// list.
			ReleaseItems(0);
		}

		public void SetNextFocusedCompetitiveDeedIndex(int deedIndex)
		{
			nextFocusedCompetitiveDeedIndex = deedIndex;
		}

		#endregion

		#region Protected methods

		protected override void Load()
		{
			closeButton.LoadIfNecessary();
			base.Load();

			// LoadItem runs on each pooled item as the pool creates it, so fresh items start
			// hidden until Bind shows them.
			competitiveDeedItemsPool.Load(competitiveDeedItemsGroup, competitiveDeedItemSample, LoadItem,null);

			closeButton.LeftClick += CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			closeButton.LeftClick -= CloseButton_LeftClick;

			competitiveDeedItemsPool.Unload();

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Subscribed only while the panel is showing; OnBeginHide removes it, so fame data
			// changes made while hidden do not reach this panel.
			Snapshots.FameSnapshot.PresentationDataChanged += Dirtyfy;
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);

			long numberOfItems = currentCompetitiveDeedItems.Count;
			for (int index = 0; index < numberOfItems; index++)
			{
				// Each item plays its effect only if the local empire won its deed, based on the
				// state stored by its last Refresh.
				currentCompetitiveDeedItems[index].StartFx();
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			long numberOfItems = currentCompetitiveDeedItems.Count;
			for (int index = 0; index < numberOfItems; index++)
			{
				currentCompetitiveDeedItems[index].HideFx();
			}

			// Resets the scroll position, so the next show starts from a fresh scroll rather than
			// where the player left it.
			scrollview.ResetVertically(false);
			Snapshots.FameSnapshot.PresentationDataChanged -= Dirtyfy;
		}

		protected override void Refresh()
		{
			base.Refresh();

			int numberOfDeedsInitialsWon = RefreshItems();
			numberOfDeedsCount.Text = numberOfDeedsInitialsWon.ToString();

			// A shared one-slot parameter array is overwritten here and then passed straight to
			// Localize. The count is given as both a float and a string so the localized text can
			// use either form.
			LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[1];
			parameters[0] = new LocalizedStringParameter()
			{
				FloatValue = numberOfDeedsInitialsWon,
				StringValue = numberOfDeedsInitialsWon.ToString()
			};
			numberOfDeedsDescription.Text = TextUtils.Localize("%EmpireScreenCompetitiveDeedsCompletedNowTitle", parameters);

			// The request is consumed once, after RefreshItems has placed the items, so the target
			// item exists when the scroll is computed.
			if (nextFocusedCompetitiveDeedIndex >= 0)
			{
				TryFocusDeedItem(nextFocusedCompetitiveDeedIndex);
				nextFocusedCompetitiveDeedIndex = -1;
			}
		}

		#endregion

		#region Private methods

		private bool TryFocusDeedItem(int competitiveDeedIndex)
		{
			if (competitiveDeedIndex < 0)
			{
				return false;
			}
			ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[competitiveDeedIndex];
			// Looks only for a specified item (one whose element name and index match) from the
			// start of the list. It returns false when that deed entry has no item listed now.
			int itemIndex = IndexOfItem(ref deedInfo, true, 0);
			if (itemIndex < 0)
			{
				return false;
			}

			UITransform uiTransform = currentCompetitiveDeedItems[itemIndex].UITransform;
			float expectedPosition = uiTransform.Top + uiTransform.Height * 0.5f;
			float contentHeight = scrollview.Content.Height;
			float viewportHeight = scrollview.Viewport.Height;
			// Centres the item in the viewport and clamps so the content never scrolls past either
			// end. For example, with a viewport of 400, content of 1000, item Top 600 and Height
			// 100, the centre is 650 and 200 - 650 = -450, which lies inside [-600, 0].
			scrollview.Content.Y = Mathf.Clamp(viewportHeight * 0.5f - expectedPosition, viewportHeight - contentHeight, 0f);

			return true;
		}

		private int RefreshItems()
		{
			// Counts every entry the local empire has won, even entries that are skipped below as
			// duplicates or hidden.
			int numberOfDeedsInitialsWon = 0;

			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			long arrayLength = Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Length;

			workingCompetitiveDeedsHandled.Clear();
			int numberOfItems = 0;
			for (int deedInfoIndex = 0; deedInfoIndex < arrayLength; deedInfoIndex++)
			{
				ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[deedInfoIndex];
				StaticString definitionName = deedInfo.CompetitiveDeedDefinitionName;

				if (deedInfo.IsWonBy(localEmpireIndex))
					numberOfDeedsInitialsWon++;

				// Once a definition name is handled, RefreshSimilarItems has already shown all of
				// its later entries, so the outer loop skips them.
				if (workingCompetitiveDeedsHandled.Contains(definitionName))
					continue;

				// Entries that are inactive and have no major empire winner are not shown at all.
				if (deedInfo.IsActive == false && deedInfo.NumberOfWinningMajorEmpires == 0)
					continue;

				// An untyped deed gets a single item per definition name, marked specified.
				if (deedInfo.Type == CompetitiveDeedInfo.DeedType.NotSpecified)
				{
					RefreshItem(ref deedInfo, ref numberOfItems, true);
					workingCompetitiveDeedsHandled.Add(definitionName);
				}
				else
				{
					CompetitiveDeedUIMapper uiMapper = null;
					// A deed whose UI mapper sets GroupedUntilWon shows one shared unspecified
					// entry while the local empire can still win it. Its individual entries are
					// then filtered in RefreshSimilarItems.
					bool groupedUntilWon = Utils.DataUtils.TryGetUIMapper<CompetitiveDeedUIMapper>(definitionName, out uiMapper) && uiMapper.GroupedUntilWon;

					// The grouped entry is added only while at least one entry of this definition
					// is still winnable by the local empire.
					if (groupedUntilWon && Snapshots.FameSnapshot.PresentationData.CanAnyCompetitiveDeedBeWonBy(definitionName, localEmpireIndex))
					{
						RefreshItem(ref deedInfo, ref numberOfItems, false);
					}

					// Passing groupedUntilWon as hideWinnable keeps the winnable entries inside
					// the grouped item, so only entries the local empire can no longer win are
					// listed one by one.
					RefreshSimilarItems(ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo, deedInfoIndex, groupedUntilWon, ref numberOfItems);
					workingCompetitiveDeedsHandled.Add(definitionName);
				}
			}

			// Any item at or past the final count was not claimed this pass, so it is unbound and
			// returned to the pool.
			ReleaseItems(numberOfItems);

			return numberOfDeedsInitialsWon;
		}

		private void LoadItem(CompetitiveDeedsPanel_Item item)
		{
			item.UITransform.VisibleSelf = false;
		}

		private void RefreshSimilarItems(ref ArrayWithFrame<CompetitiveDeedInfo> allDeedInfo, int startIndex, bool hideWinnable, ref int numberOfItems)
		{
			// The scan starts at startIndex because the outer loop hands over the first array
			// entry with this definition name, so no matching entry comes before it.
			int localEmpireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			StaticString definitionName = allDeedInfo.Data[startIndex].CompetitiveDeedDefinitionName;

			long arrayLength = allDeedInfo.Length;
			for (int deedInfoIndex = startIndex; deedInfoIndex < arrayLength; deedInfoIndex++)
			{
				ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[deedInfoIndex];
				if (deedInfo.CompetitiveDeedDefinitionName != definitionName)
					continue;

				if (hideWinnable && deedInfo.CanBeWonBy(localEmpireIndex))
					continue;

				RefreshItem(ref deedInfo, ref numberOfItems);
			}
		}

		private void RefreshItem(ref CompetitiveDeedInfo info, ref int numberOfItems, bool specified = true)
		{
			CompetitiveDeedsPanel_Item item = null;
			// Searches only from numberOfItems onward, so items already placed in this pass are
			// never claimed twice.
			int index = IndexOfItem(ref info, specified, numberOfItems);
			if (index >= 0)
			{
				item = currentCompetitiveDeedItems[index];
				// The old slot is nulled rather than removed, so the list length and the indices
				// after it stay stable until ReleaseItems.
				currentCompetitiveDeedItems[index] = null;
			}
			else
			{
				item = competitiveDeedItemsPool.GetOrCreateItem(false);
				// Only newly taken pool items are bound; a reused item keeps the identity it was
				// bound with and is only refreshed.
				item.Bind(ref info, specified);
			}
			item.Refresh(ref info, specified);
			// Inserting at the running count puts the item in display order; the insert shifts the
			// remaining unclaimed items, and their null slots, one place later.
			currentCompetitiveDeedItems.Insert(numberOfItems++, item);
		}

		private int IndexOfItem(ref CompetitiveDeedInfo competitiveDeedInfo, bool specified, int startIndex)
		{
			int numberOfItems = currentCompetitiveDeedItems.Count;
			for (int index = startIndex; index < numberOfItems; ++index)
			{
				CompetitiveDeedsPanel_Item item = currentCompetitiveDeedItems[index];
				// Null slots were left behind by items already moved forward in this pass.
				if (item == null)
					continue;
				if (competitiveDeedInfo.CompetitiveDeedDefinitionName != item.CompetitiveDeedDefinitionName)
					continue;

				// For untyped deeds the definition name alone identifies the item.
				if(competitiveDeedInfo.Type == CompetitiveDeedInfo.DeedType.NotSpecified)
				{
					return index;
				}
				// Grouped lookups match only an item bound without an element. Specified lookups
				// need the element name and the element index to be equal as well.
				if (specified == false)
				{
					if (item.IsSpecified == false)
						return index;
				}
				else if (competitiveDeedInfo.ElementName == item.CompetitiveDeedElementName && competitiveDeedInfo.ElementIndex == item.CompetitiveDeedElementIndex)
				{
					return index;
				}
			}

			return -1;
		}

		private void ReleaseItems(int startIndex)
		{
			int count = currentCompetitiveDeedItems.Count;
			// Null slots are skipped because their items were moved forward and still belong to
			// the list.
			for (int index = startIndex; index < count; index++)
			{
				CompetitiveDeedsPanel_Item item = currentCompetitiveDeedItems[index];
				if(item != null)
				{
					item.Unbind();
					competitiveDeedItemsPool.ReleaseItem(item);
				}
			}

			// Trims the list to startIndex entries, removing the released items and any null
			// slots.
			currentCompetitiveDeedItems.RemoveRange(startIndex, count - startIndex);
		}

		#endregion

		#region Internal callbacks

		private void CloseButton_LeftClick(IUIButton source)
		{
			// Passing false asks for a hide that is not instant.
			Hide(false);
		}

		#endregion
	}
}
