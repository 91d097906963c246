/*
 * Ranks search candidates by how much of each entry's search text the query covers, keeps the best
 * ten in a descending array, and shows them in a fixed pool of pre-spawned result items.
 * DoPostLoad must run first to build and subscribe that pool. Refresh then counts matches per
 * entry through a shared scratch buffer, inserts qualifying results in order, and pushes them to
 * the items. MoveUp and MoveDown move a highlight across the shown items, and item clicks are
 * re-raised through ResultClick.
 */
#pragma warning disable 414, 109

namespace Cyrotor.Mercury.UI
{
	using System;
	using System.Collections.Generic;
	using Cyrotor;
	using Cyrotor.Mercury;
	using Cyrotor.UI;
	using UnityEngine;

	public class TechnologyScreen_SearchResults : Cyrotor.UI.Windows.UIShowable
	{
		public const int MaxNumberOfResult = 10;
		/// <summary>
		/// One ranked match: the entry it points to, the start positions of its matches, and its
		/// score. Only the first SearchOccurencesLength slots of the index array are meaningful,
		/// since the array can be longer.
		/// </summary>
		public struct Result
		{
			public int EntryIndex;
			public int[] SearchOccurenceIndices;
			public int SearchOccurencesLength;
			public float Pertinence;

			/// <summary>
			/// Copies the values into other but keeps other's own index array, growing it only when
			/// too short, so slots never share a buffer after results are shifted.
			/// </summary>
			public void CopyTo(ref Result other)
			{
				other.EntryIndex = this.EntryIndex;
				other.SearchOccurencesLength = this.SearchOccurencesLength;
				other.Pertinence = this.Pertinence;
				if ((other.SearchOccurenceIndices?.Length ?? 0) < this.SearchOccurencesLength)
				{
					Array.Resize(ref other.SearchOccurenceIndices, this.SearchOccurencesLength);
				}
				if (other.SearchOccurenceIndices != null)
				{
					Array.Copy(this.SearchOccurenceIndices, other.SearchOccurenceIndices, this.SearchOccurencesLength);
				}
			}
		}

		[SerializeField]
		private Cyrotor.UI.Interactables.UIScrollView itemsScrollview;
		[SerializeField]
		private Cyrotor.UI.UITransform itemsGroup;
		[SerializeField]
		private TechnologyScreen_SearchResultItem itemSample;

		/// <summary>
		/// Sorted by Pertinence, highest first; only the first numberOfResults slots are live.
		/// </summary>
		private Result[] allResults = new Result[MaxNumberOfResult];
		private TechnologyScreen_SearchResultItem[] allItems;

		/// <summary>
		/// Scratch match positions written by RefreshSearchIndices and read by InsertResult
		/// straight after, before the next entry overwrites them.
		/// </summary>
		private int[] workingSearchIndices = new int[4];
		private int numberOfResults;
		private int selectedItem;

		public StaticString SelectedTechnology
		{
			get
			{
				return allItems[selectedItem].TechnologyDefinitionName;
			}
		}

		/// <summary>
		/// Clones itemSample into MaxNumberOfResult children, hooks each click, and starts them
		/// hidden; RefreshItems relies on this pool size.
		/// </summary>
		public System.Collections.IEnumerator DoPostLoad()
		{
			yield return itemsGroup.DoReserveChildren(MaxNumberOfResult, this.itemSample.transform, "_SearchResultItem");

			allItems = itemsGroup.GetComponentsInChildren<TechnologyScreen_SearchResultItem>();

			for (int i = 0, count = allItems?.Length ?? 0; i < count; ++i)
			{
				var it = allItems[i];
				it.Click += TechnologyScreen_SearchResults_Click;
				it.UITransform.VisibleSelf = false;
			}
		}

		public void PreUnload()
		{
			for (int i = 0, count = allItems?.Length ?? 0; i < count; ++i)
			{
				var it = allItems[i];
				it.UITransform.VisibleSelf = false;
				it.Click -= TechnologyScreen_SearchResults_Click;
			}
			allItems = null;
		}

		public int Refresh(ref ListOfStruct<TechnologyScreen_Search.Entry> allEntries, List<int> resultIndices, string search)
		{
			var searchLength = search.Length;
			numberOfResults = 0;

			// Lowest score still kept once the list is full; a new entry must beat it strictly to
			// get in.
			float pertinenceInsert = float.MaxValue;

			for (int count = resultIndices.Count, i = 0; i < count; ++i)
			{
				var entryIndex = resultIndices[i];
				ref var entry = ref allEntries.Data[entryIndex];

				var maxSearchOccurences = workingSearchIndices.Length;
				var searchOccurences = RefreshSearchIndices(entry.SearchText, search);

				// Share of the text covered by matches, e.g. a 2-char search found 3 times in a
				// 12-char text gives 2*3/12 = 0.5.
				var pertinence = ((float)searchLength * searchOccurences) / (float)entry.SearchText.Length;
				if (numberOfResults >= MaxNumberOfResult && pertinence <= pertinenceInsert)
					continue;

				// Insert result
				InsertResult(entryIndex, searchOccurences, pertinence);
				// The last live slot always holds the weakest kept result because the array stays
				// sorted.
				pertinenceInsert = allResults[numberOfResults - 1].Pertinence;
			}


			// Apply results
			RefreshItems(ref allEntries, searchLength);
			SetupHeightAnimator();

			return numberOfResults;
		}

		public void MoveDown()
		{
			// Clamps to the last shown result.
			selectedItem = Mathf.Min(selectedItem + 1, numberOfResults - 1);
			RefreshItemSelection();
		}

		public void MoveUp()
		{
			selectedItem = Mathf.Max(selectedItem - 1, 0);
			RefreshItemSelection();
		}
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			SetupHeightAnimator();
		}
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			SetupHeightAnimator();
		}

		/// <summary>
		/// Points the show/hide height animation at the list's height, and snaps the height
		/// directly while already visible.
		/// </summary>
		private void SetupHeightAnimator()
		{
			var item = ShowAnimator.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, UITransform);

			if (item != null)
			{
				item.Max = itemsScrollview.UITransform.Height;
			}

			if (Visibility == VisibilityState.Visible)
			{
				UITransform.Height = itemsScrollview.UITransform.Height;
			}
		}

		private void RefreshItemSelection()
		{
			for (int i = 0; i < numberOfResults; ++i)
			{
				allItems[i].SetSelected(i == selectedItem);
			}
		}
		private void RefreshItems(ref ListOfStruct<TechnologyScreen_Search.Entry> allEntries, int searchLength)
		{
			this.selectedItem = 0;

			int i = 0;
			for (; i < numberOfResults; ++i)
			{
				var item = allItems[i];
				ref var r = ref allResults[i];

				item.Refresh(ref allEntries.Data[r.EntryIndex], ref r, searchLength);
				item.SetSelected(i == selectedItem);
				item.UITransform.VisibleSelf = true;
			}

			// Hides pool items beyond the current result count.
			for (; i < MaxNumberOfResult; ++i)
			{
				allItems[i].UITransform.VisibleSelf = false;
			}

			this.selectedItem = 0;
			RefreshItemSelection();
		}
		/// <summary>
		/// Returns the count of non-overlapping matches, doubling the scratch buffer whenever it
		/// fills.
		/// </summary>
		private int RefreshSearchIndices(string text, string search)
		{
			var maxOccurrences = workingSearchIndices?.Length ?? 0;
			if (maxOccurrences == 0)
			{
				workingSearchIndices = new int[4];
			}
			var order = 0;
			var length = search.Length;
			var seekIndex = 0;
			while (true)
			{
				seekIndex = text.IndexOf(search, seekIndex);
				if (seekIndex < 0) break;
				if (order >= maxOccurrences)
				{
					var newLength = maxOccurrences * 2;
					var newArray = new int[newLength];
					Array.Copy(workingSearchIndices, newArray, maxOccurrences);
					workingSearchIndices = newArray;
					maxOccurrences = newLength;
				}
				workingSearchIndices[order] = seekIndex;
				order += 1;

				// Skipping past the whole match keeps matches from overlapping, e.g. "aa" in
				// "aaaa" yields positions 0 and 2, not 0, 1, 2.
				seekIndex += length;
			}
			return order;
		}
		private void InsertResult(int entryIndex, int numberOfOccurences, float pertinence)
		{
			int i = this.numberOfResults;
			for (int j = 0; j < numberOfResults; ++j)
			{
				// Strict comparison places a new result after existing ones with equal score.
				if (allResults[j].Pertinence < pertinence)
				{
					i = j;
					break;
				}
			}
			// The count is capped, so when the list is full the shift below pushes the last result
			// out.
			this.numberOfResults = Mathf.Min(this.numberOfResults + 1, MaxNumberOfResult);
			for (int j = numberOfResults - 1; j > i; --j)
			{
				// Shifts from the end toward the insertion point so no slot is overwritten before
				// it has been copied.
				allResults[j - 1].CopyTo(ref allResults[j]);
			}

			ref var r = ref allResults[i];

			r.EntryIndex = entryIndex;
			r.SearchOccurencesLength = numberOfOccurences;
			r.Pertinence = pertinence;
			if ((r.SearchOccurenceIndices?.Length ?? 0) < numberOfOccurences)
			{
				Array.Resize(ref r.SearchOccurenceIndices, numberOfOccurences);
			}

			if (r.SearchOccurenceIndices != null)
			{
				Array.Copy(workingSearchIndices, r.SearchOccurenceIndices, numberOfOccurences);
			}
		}
		private void TechnologyScreen_SearchResults_Click(StaticString technologyName)
		{
			ResultClick?.Invoke(technologyName);
		}
		public event Action<StaticString> ResultClick;
	}
}
