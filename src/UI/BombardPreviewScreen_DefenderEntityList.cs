/*
 * Shows one target type's defender entities as a titled list of pooled items above a column of
 * placeholder ghost rows. Bind loads the pool and reserves ghost rows and items up to a given
 * capacity, and Unbind releases them. The owner calls Refresh with the results for this type and
 * RefreshGhosts with the row count it picked. Refresh reuses items already bound to the same
 * entity GUID, takes new ones from the pool and releases whatever is left, so one item exists per
 * result, in result order.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor;
	using Cyrotor.Mercury.Interop;
	using static Cyrotor.Mercury.Interop.RequestBombardPreview;
	using Cyrotor.Mercury.Data.UI;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using System.Collections.Generic;
	using UnityEngine;

	public class BombardPreviewScreen_DefenderEntityList : UIComponent
	{
		[Header("Header First Line")]
		[SerializeField]
		private UILabel entityListTitle;


		[SerializeField]
		private UITransform ghostItemPrefabSample;

		[SerializeField]
		private UITable1D ghostItemsTable;


		[SerializeField]
		private PrefabReference defenderEntityItemPrefab;

		[SerializeField]
		private UITable1D defenderEntityItemsTable;


		private Pool<BombardPreviewScreen_DefenderEntityItem> defenderEntityItemsPool;

		private UITransform[] allGhostItems;


		/// <summary>
		/// Items in display order; during a refresh, the slots of reused items are set to null
		/// until they are released.
		/// </summary>
		private List<BombardPreviewScreen_DefenderEntityItem> currentDefenderEntityItems = new List<BombardPreviewScreen_DefenderEntityItem>();


		public BombardTargetEntityType BombardTargetEntityType
		{
			get;
			private set;
		}

		public bool IsBoundTo(BombardTargetEntityType bombardTargetEntityType)
		{
			return this.BombardTargetEntityType == bombardTargetEntityType;
		}

		/// <summary>
		/// Height of the table offset plus one ghost row per entity, margins at both ends and
		/// spacing between rows; for 3 entities that is Y + 3 rows + 2 margins + 2 spacings.
		/// </summary>
		public float ComputeWantedHeight(int numberOfEntities)
		{
			return this.defenderEntityItemsTable.UITransform.Y
				 + this.ghostItemPrefabSample.UITransform.Height * numberOfEntities
				 + this.defenderEntityItemsTable.Margin * (2f)
				 + this.defenderEntityItemsTable.Spacing * (numberOfEntities - 1f);
		}

		public void Bind(BombardTargetEntityType bombardTargetEntityType, int maximumNumberOfItems)
		{
			// Loads the table before handing it to the pool; new pool items start hidden through
			// LoadDefenderEntityItem.
			this.defenderEntityItemsTable.LoadIfNecessary();
			this.defenderEntityItemsPool.Load(this.defenderEntityItemsTable, this.defenderEntityItemPrefab, this.LoadDefenderEntityItem, this.UnloadDefenderEntityItem);

			ReserveGhostItems(maximumNumberOfItems);
			this.defenderEntityItemsPool.ReserveItems(maximumNumberOfItems);

			this.BombardTargetEntityType = bombardTargetEntityType;

			this.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			ReleaseGhostItems();
			ReleaseEntityItems();

			this.defenderEntityItemsPool.Unload();

			this.UITransform.VisibleSelf = false;

			this.BombardTargetEntityType = BombardTargetEntityType.Undefined;
		}

		/// <summary>
		/// Items from startIndex on are returned to the pool, hidden and unbound, then removed from
		/// the list; null slots are skipped but still removed.
		/// </summary>
		public void ReleaseEntityItems(int startIndex = 0, bool instant = false)
		{
			int defenderEntityItemsLength = this.currentDefenderEntityItems.Count;
			for (int index = startIndex; index < defenderEntityItemsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityItem defenderEntityItem = this.currentDefenderEntityItems[index];
				if (defenderEntityItem != null)
				{
					this.defenderEntityItemsPool.ReleaseItem(defenderEntityItem);
					defenderEntityItem.Hide(instant);
					defenderEntityItem.Unbind();
				}
			}

			this.currentDefenderEntityItems.RemoveRange(startIndex, defenderEntityItemsLength - startIndex);
		}

		public void Refresh(ListOfStruct<BombardResultPreview> bombardResultPreviews)
		{
			int bombardResultPreviewsLength = bombardResultPreviews?.Length ?? 0;

			RefreshTitle(bombardResultPreviewsLength);

			RefreshDefenderEntityItems(bombardResultPreviews);
		}

		public void RefreshGhosts(int numberOfGhostItems)
		{
			RefreshGhostItems(numberOfGhostItems);
		}

		private void RefreshTitle(int entityCount)
		{
			UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.BombardTargetEntityType);
			if (uiMapper != null)
			{
				// The count drives the plural form and is also appended in parentheses.
				string pluralTitle = TextUtils.StartLocalize(uiMapper.Title).AddParam(uiMapper.Title, entityCount).Translate();
				this.entityListTitle.Text = $"{pluralTitle} ({entityCount})";
			}
			else
			{
				this.entityListTitle.Text = TextUtils.ErrorText($"Missing UIMapper for {BombardTargetEntityType.GetType()} value: '{this.BombardTargetEntityType}'.");
			}
		}

		private void RefreshDefenderEntityItems(ListOfStruct<BombardResultPreview> bombardResultPreviews)
		{
			int bombardResultPreviewsLength = bombardResultPreviews?.Length ?? 0;
			int defenderEntityItemIndex = 0;

			for (int index = 0; index < bombardResultPreviewsLength; index++)
			{
				ref BombardResultPreview bombardResultPreview = ref bombardResultPreviews.Data[index];

				BombardPreviewScreen_DefenderEntityItem defenderEntityItem = null;

				// Searches only from the current position, since earlier slots already hold the
				// items placed for earlier results.
				int defenderEntityItemIndexExisting = IndexOfDefenderEntityItem(bombardResultPreview.EntityGUID, defenderEntityItemIndex);
				if (defenderEntityItemIndexExisting >= 0)
				{
					defenderEntityItem = this.currentDefenderEntityItems[defenderEntityItemIndexExisting];
					// Nulling the old slot keeps the reused item from being found again or
					// released below.
					this.currentDefenderEntityItems[defenderEntityItemIndexExisting] = null;

					defenderEntityItem.Refresh(ref bombardResultPreview);
				}
				else
				{
					defenderEntityItem = this.defenderEntityItemsPool.GetOrCreateItem();

					defenderEntityItem.Bind(ref bombardResultPreview);
					defenderEntityItem.Refresh(ref bombardResultPreview);

					defenderEntityItem.Show(false);
				}

				// Inserting shifts unprocessed items right. Example: items A, B and results B, C
				// give B, A, null after the first pass and B, C, A, null after the second;
				// releasing from index 2 then frees A.
				this.currentDefenderEntityItems.Insert(defenderEntityItemIndex++, defenderEntityItem);
			}

			ReleaseEntityItems(defenderEntityItemIndex);

			for (int index = 0; index < bombardResultPreviewsLength; index++)
			{
				// Sibling order is reset to match the result order.
				this.currentDefenderEntityItems[index].transform.SetSiblingIndex(index);
			}
		}

		private int IndexOfDefenderEntityItem(SimulationEntityGUID entityGUID, int startIndex = 0)
		{
			int defenderEntityItemsLength = this.currentDefenderEntityItems.Count;
			for (int index = startIndex; index < defenderEntityItemsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityItem defenderEntityItem = this.currentDefenderEntityItems[index];
				if (defenderEntityItem == null)
				{
					continue;
				}

				if (defenderEntityItem.IsBoundTo(entityGUID) == false)
				{
					continue;
				}

				return index;
			}

			return -1;
		}

		private void LoadDefenderEntityItem(BombardPreviewScreen_DefenderEntityItem item)
		{
			item.UITransform.VisibleSelf = false;
		}

		private void UnloadDefenderEntityItem(BombardPreviewScreen_DefenderEntityItem item)
		{

		}

		private void RefreshGhostItems(int numberOfGhostItems)
		{
			int ghostItemsLength = this.allGhostItems?.Length ?? 0;
			for (int index = 0; index < ghostItemsLength; index++)
			{
				// The first numberOfGhostItems rows are shown, so 3 shows rows 0 to 2; a count
				// past capacity shows every row.
				this.allGhostItems[index].VisibleSelf = index + 1 <= numberOfGhostItems;
			}
		}


		private void ReserveGhostItems(int numberOfItems)
		{
			UITransform ghostItemsRoot = this.ghostItemsTable.UITransform;
			ghostItemsRoot.ReserveChildren(numberOfItems, this.ghostItemPrefabSample.transform);

			// Takes the first numberOfItems children as ghost rows, all hidden until
			// RefreshGhostItems runs.
			this.allGhostItems = new UITransform[numberOfItems];
			for (int index = 0; index < numberOfItems; index++)
			{
				UITransform ghostItem = ghostItemsRoot.Children.Data[index];
				ghostItem.VisibleSelf = false;

				this.allGhostItems[index] = ghostItem;
			}
		}

		private void ReleaseGhostItems()
		{
			this.allGhostItems = null;
		}
	}
}
