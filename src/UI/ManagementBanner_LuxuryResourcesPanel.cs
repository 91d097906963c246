/*
 * Fills two tables with luxury resource items and keeps them in step with which luxury resources
 * the current empire can access. DoLoadLuxuryResources is a coroutine: it filters the
 * presentation's resource definitions down to luxury ones, reserves item objects across both
 * tables, and binds each item in order. Refresh then packs the accessible resources into the
 * leading items, rebinds any item whose resource changed, and clears and hides the rest. PostLoad
 * and PreUnload add and remove a handler that keeps this panel's width equal to the first table's.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ManagementBanner_LuxuryResourcesPanel : UIPanel
	{
		#region Variables
		[SerializeField]
		private UITable2D firstLuxuryResourcesTable;
		[SerializeField]
		private UITable2D secondLuxuryResourcesTable;
		[SerializeField]
		private Transform luxuryResourceItem;
		/// <summary>
		/// Item count reserved in the first table. The remaining luxuries are reserved in the
		/// second table.
		/// </summary>
		[SerializeField]
		private int numberOfLuxuryResourcesInTheFirstTable = 12;

		/// <summary>
		/// Holds the items in display order, first table then second. Both lists only grow during
		/// loading and are emptied by UnloadLuxuryResources.
		/// </summary>
		[System.NonSerialized]
		private List<ResourceItem> allLuxuryResourceItems = new List<ResourceItem>();
		/// <summary>
		/// Kept in definition order. Refresh maps ResourceInfo index i to entry i -
		/// StartingLuxuryResourceIndex here.
		/// </summary>
		[System.NonSerialized]
		private List<LuxuryResourceDefinition> allLuxuryResources = new List<LuxuryResourceDefinition>();
		#endregion

		#region Public Methods
		/// <summary>
		/// Call PostLoad and PreUnload as a pair, so the size handler is added once and removed
		/// once.
		/// </summary>
		public void PostLoad()
		{
			this.firstLuxuryResourcesTable.UITransform.PositionOrSizeChange += this.UITransformOnPositionOrSizeChange;
		}

		public void PreUnload()
		{
			this.firstLuxuryResourcesTable.UITransform.PositionOrSizeChange -= this.UITransformOnPositionOrSizeChange;
		}

		#region Loading

		/// <summary>
		/// A coroutine, so the caller has to run it to completion before the lists are filled.
		/// </summary>
		public IEnumerator DoLoadLuxuryResources()
		{
			int lenResourcesDef = Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.ResourcesDefinition.Count;
			for (int i = 0; i < lenResourcesDef; i++)
			{
				LuxuryResourceDefinition _resource = Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.ResourcesDefinition[i] as LuxuryResourceDefinition;
				if(_resource != null)
					this.allLuxuryResources.Add(_resource);
			}
			int luxuryCount = this.allLuxuryResources.Count;

			yield return this.firstLuxuryResourcesTable.UITransform.DoReserveChildren(this.numberOfLuxuryResourcesInTheFirstTable, this.luxuryResourceItem, "Item");
			// The second table gets the remainder. For example, 15 luxuries with 12 in the first
			// table gives 3 here.
			yield return this.secondLuxuryResourcesTable.UITransform.DoReserveChildren(luxuryCount - this.numberOfLuxuryResourcesInTheFirstTable, this.luxuryResourceItem, "Item");

			// The loop below splits on the number of items actually found in the first table, not
			// on the configured count.
			ResourceItem[] firstTableItems = this.firstLuxuryResourcesTable.GetComponentsInChildren<ResourceItem>();
			ResourceItem[] secondTableItems = this.secondLuxuryResourcesTable.GetComponentsInChildren<ResourceItem>();
			int firstTableCount = firstTableItems.Length;


			// Items fill the first table, then continue in the second. For example, with 12 items
			// in the first table and 15 luxuries, entries 12 to 14 go to secondTableItems[0] to secondTableItems[2].
			for (int i = 0; i < luxuryCount; i++)
			{
				if (i < firstTableCount)
				{
					this.allLuxuryResourceItems.Add(firstTableItems[i]);
					firstTableItems[i].Bind(this.allLuxuryResources[i].Name, null);
				}
				else
				{
					int secondTableIndex = i - firstTableCount;
					this.allLuxuryResourceItems.Add(secondTableItems[secondTableIndex]);
					secondTableItems[secondTableIndex].Bind(this.allLuxuryResources[i].Name, null);
				}
			}
		}

		/// <summary>
		/// Both lists are emptied after unbinding. Because loading appends with Add, a later
		/// DoLoadLuxuryResources then starts from empty lists instead of adding duplicates.
		/// </summary>
		public void UnloadLuxuryResources()
		{
			int count = this.allLuxuryResourceItems.Count;
			for (int i = 0; i < count; i++)
			{
				this.allLuxuryResourceItems[i].Unbind();
			}
			this.allLuxuryResourceItems.Clear();
			this.allLuxuryResources.Clear();
		}

		#endregion

		/// <summary>
		/// The range includes EndingLuxuryResourceIndex. The method returns true on the first
		/// resource with AccessCount of at least one, or at once when GodMode is on.
		/// </summary>
		public bool IsAnyResourceVisible(ref ResourceInfo[] resourceInfos)
		{
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			int startingLuxuryResourceIndex = Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.StartingLuxuryResourceIndex;
			int endingLuxuryResourceIndex = Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.EndingLuxuryResourceIndex;
			for (int i = startingLuxuryResourceIndex; i < endingLuxuryResourceIndex + 1; i++)
			{
				if (currentEmpireInfo.ResourceInfo[i].AccessCount >= FixedPoint.One || GodMode.Enabled)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Protected Methods

		protected override void Refresh()
		{
			int count = this.allLuxuryResourceItems.Count;
			// Returns early until the items are loaded, since the loop below indexes
			// allLuxuryResourceItems.
			if (count == 0)
			{
				return;
			}
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			int startingLuxuryResourceIndex = Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.StartingLuxuryResourceIndex;
			int endingLuxuryResourceIndex = Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.EndingLuxuryResourceIndex;
			int visibleCount = 0;
			for (int i = startingLuxuryResourceIndex; i < endingLuxuryResourceIndex + 1; i++)
			{
				// visibleCount counts only visible resources, so visible entries are packed into the first
				// items. Because of this, an item can be showing a different resource than it did
				// last time.
				ResourceItem resourceItem = this.allLuxuryResourceItems[visibleCount];
				ref ResourceInfo resourceInfo = ref currentEmpireInfo.ResourceInfo[i];
				bool isAccessible = resourceInfo.AccessCount >= FixedPoint.One || GodMode.Enabled;
				resourceItem.UITransform.VisibleSelf = isAccessible;
				if (isAccessible)
				{
					resourceItem.TooltipTarget.Failures = FailureUtils.GenerateFailures(resourceInfo.ResourceFailureFlags, ref resourceInfo.ResourceUnlockInfo).Translate(false);
					// Items are rebound only when the resource they show has changed. Unchanged
					// items keep their binding.
					if (!resourceItem.IsBoundTo(this.allLuxuryResources[i - startingLuxuryResourceIndex].Name))
					{
						resourceItem.Unbind();
						resourceItem.Bind(this.allLuxuryResources[i - startingLuxuryResourceIndex].Name, null);
					}
					resourceItem.Refresh(ref resourceInfo);
					visibleCount++;
				}
			}
			// Items after the packed ones are cleared and hidden. For example, with 4 accessible
			// resources out of 15 items, items 4 to 14 are hidden.
			for (int j = visibleCount; j < count; j++)
			{
				this.allLuxuryResourceItems[j].Clear();
				this.allLuxuryResourceItems[j].UITransform.VisibleSelf = false;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only size changes matter: this panel's width is set to the first table's width, and
		/// position changes are ignored.
		/// </summary>
		private void UITransformOnPositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				base.UITransform.Width = this.firstLuxuryResourcesTable.UITransform.Width;
			}
		}

		#endregion
	}
}
