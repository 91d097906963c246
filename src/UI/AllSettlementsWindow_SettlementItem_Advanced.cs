/*
 * Shows the detailed row for one settlement in the all-settlements list: four net outputs, the
 * current construction with a progress gauge, status categories packed into the width left beside
 * a title, a resource count, and a population assignment policy droplist. PostLoad builds the
 * output items and droplist entries, and PreUnload tears them down. Load prepares the status item
 * pool after base.Load. Refresh stores the settlement GUID, which is exposed through
 * ISettlementGUIDProvider and used for status items and posted orders, then refreshes every
 * section and finally resizes the row. Picking a policy only posts an order; the droplist catches
 * up on a later Refresh that reports the new policy name.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System.Collections.Generic;
using UnityEngine;
using Styles = Cyrotor.UI.Styles;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class AllSettlementsWindow_SettlementItem_Advanced : UIShowable, ISettlementGUIDProvider
	{
		#region Fields
		[SerializeField]
		private UITable1D leftContentTable = null;
		[SerializeField]
		private UITable1D rightContentTable = null;

		[Header("Status")]
		[SerializeField]
		private UITransform statusGroup = null;
		[SerializeField]
		private UILabel statusTitle = null;
		[SerializeField]
		private UITable1D statusItemsTable = null;
		[SerializeField]
		private AllSettlementsWindow_SettlementItem_StatusItem statusItemSample = null;
		/// <summary>
		/// Built from statusItemSample under statusItemsTable in Load, so it cannot hand out items
		/// before Load has run.
		/// </summary>
		private Pool<AllSettlementsWindow_SettlementItem_StatusItem> statusItemsPool = default;
		/// <summary>
		/// Status items on screen, in display order. During RefreshStatusItems a reused item's old
		/// slot is set to null, so the release pass skips it and does not free it twice.
		/// </summary>
		private List<AllSettlementsWindow_SettlementItem_StatusItem> currentStatusItems = new List<AllSettlementsWindow_SettlementItem_StatusItem>();
		/// <summary>
		/// Reused between refreshes and passed by ref to CopyTo, so CopyTo can replace it; only the
		/// first sortedCategoryInfoLength entries are valid.
		/// </summary>
		private EntityStatusSummary.StatusCategoryInfo[] sortedCategoryInfo = null;
		private int sortedCategoryInfoLength = 0;

		[Header("Current Contruction")]
		[SerializeField]
		private ConstructibleItemPortrait currentConstructionPortrait = null;
		[SerializeField]
		private UITooltip currentConstructionTooltip = null;
		[SerializeField]
		private LinearGauge currentConstructionProgress = null;
		private ConstructibleItemTooltipTarget currentConstructionTooltipTarget = new ConstructibleItemTooltipTarget();

		[Header("Outputs")]
		[SerializeField]
		private UITransform outputItemsGroup = null;
		[SerializeField]
		private AllSettlementsWindow_SettlementItem_OutputItem outputItemSample = null;
		/// <summary>
		/// Assigned in LoadOutputItems and cleared in UnloadOutputItems; RefreshOutputItems
		/// dereferences them without null checks, so PostLoad must come before Refresh.
		/// </summary>
		private AllSettlementsWindow_SettlementItem_OutputItem foodOutputItem = null;
		private AllSettlementsWindow_SettlementItem_OutputItem industryOutputItem = null;
		private AllSettlementsWindow_SettlementItem_OutputItem moneyOutputItem = null;
		private AllSettlementsWindow_SettlementItem_OutputItem scienceOutputItem = null;

		[Header("Assignment Policy")]
		[SerializeField]
		private UIDropList assignmentPolicyDroplist = null;
		[SerializeField]
		private UITooltip assignmentPolicyTooltip = null;
		
		[Header("Resources")]
		[SerializeField]
		private UILabel resourceTitle = null;
		[SerializeField]
		private AllSettlementsWindow_SettlementItem_ResourcesGroup resourcesList = null;

		private SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;
		#endregion

		SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID { get { return this.settlementGuid; } }

		public void PostLoad()
		{
			LoadOutputItems();
			LoadAssignmentPolicyDroplist();

			this.resourcesList.PostLoad();
		}

		public void PreUnload()
		{
			UnloadAssignmentPolicyDroplist();

			this.resourcesList.PreUnload();

			UnloadOutputItems();
		}

		/// <summary>
		/// SetupHeight runs last because the row height comes from the two content tables after
		/// every section has changed its visibility and size.
		/// </summary>
		public void Refresh(ref AdvancedSettlementInfo settlementInfo)
		{
			this.settlementGuid = settlementInfo.SimulationEntityGUID;

			RefreshOutputItems(ref settlementInfo);
			RefreshCurrentConstruction(ref settlementInfo.CurrentConstructionInfo);
			RefreshStatusItems(ref settlementInfo.StatusSummary);
			RefreshResources(settlementInfo.ResourceInfo);
			RefreshPopulationAssignmentPolicies(ref settlementInfo);

			SetupHeight();
		}

		/// <summary>
		/// Releases every status item, closes and deselects the droplist, unbinds the construction
		/// tooltip and zeroes the GUID; output values and resources stay as they are.
		/// </summary>
		public void Clear()
		{
			ReleaseStatusItems(0);

			this.assignmentPolicyDroplist.UpdatePopupVisibility(false, true);
			this.assignmentPolicyDroplist.SelectIndex(-1, true, true);

			this.currentConstructionTooltip.Unbind(true);
			this.currentConstructionTooltipTarget.Clear();

			this.settlementGuid = SimulationEntityGUID.Zero;
		}

		/// <summary>
		/// Emptying the tooltip message makes the next RefreshPopulationAssignmentPolicies select
		/// and format the policy again, even when the selected entry already matches.
		/// </summary>
		public void Reset()
		{
			this.assignmentPolicyDroplist.UpdatePopupVisibility(false, true);
			this.assignmentPolicyDroplist.SelectIndex(-1, true, true);
			this.assignmentPolicyTooltip.Message = string.Empty;
		}
		
		/// <summary>
		/// Child widgets load before base.Load; the pool loads last so that the table and sample it
		/// uses are ready.
		/// </summary>
		protected override void Load()
		{
			this.statusItemsTable.LoadIfNecessary();
			this.statusItemSample.LoadIfNecessary();

			this.resourcesList.LoadIfNecessary();

			this.assignmentPolicyDroplist.LoadIfNecessary();

			base.Load();

			this.statusItemsPool.Load(this.statusItemsTable, this.statusItemSample);
		}

		protected override void Unload()
		{
			this.statusItemsPool.Unload();

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			SetupHeight();
		}
		
		#region UI Events
		/// <summary>
		/// The null entry is the disabled placeholder. Its label falls back to the Expert policy
		/// name, and its tooltip comes from FormatAssignmentPolicyTooltip(null) with no workplace
		/// list, which adds the unknown-policy failure text.
		/// </summary>
		private static void BindAssignmentPolicyDroplistItem(UITransform item, object entry)
		{
			UILabel label = item.GetComponent<UILabel>();
			label.LoadIfNecessary();
			PopulationAssignmentPolicyDefinition assignmentPolicy = entry as PopulationAssignmentPolicyDefinition;
			UIMapper uiMapper = DataUtils.GetUIMapper(assignmentPolicy?.Name ?? GameUtils.Settlement.PopulationAssignmentPolicyExpert);
			label.Text = uiMapper?.Title ?? TextUtils.ErrorText((assignmentPolicy?.Name ?? GameUtils.Settlement.PopulationAssignmentPolicyExpert).ToString());
			UITooltip tooltip = item.GetTooltip();
			if (tooltip != null)
			{
				tooltip.LoadIfNecessary();
				tooltip.Message = AllSettlementsWindow_SettlementItem_Advanced.FormatAssignmentPolicyTooltip(assignmentPolicy);
			}
		}

		private static void UnbindAssignmentPolicyDroplistItem(UITransform item)
		{
		}
		#endregion

		/// <summary>
		/// Builds the text in the shared GameUtils.StringBuilder, which is cleared first, so the
		/// returned string must be taken before anything else uses the builder. The output is the
		/// policy description, a blank line, then the workplace priority from the definition, or
		/// else from priorityOrderedWorkplaces. If neither exists, it adds the unknown-policy
		/// failure text. RefreshPopulationAssignmentPolicies passes the settlement's own ordering
		/// for the case where the policy name could not be resolved.
		/// </summary>
		private static string FormatAssignmentPolicyTooltip(PopulationAssignmentPolicyDefinition assignmentPolicy, WorkplaceTypes[] priorityOrderedWorkplaces = null)
		{
			StaticString policyName = assignmentPolicy?.Name ?? GameUtils.Settlement.PopulationAssignmentPolicyExpert;
			
			GameUtils.StringBuilder.Clear();
			GameUtils.StringBuilder.AppendLine(DataUtils.GetLocalizedDescription(policyName));
			GameUtils.StringBuilder.AppendLine();

			if (assignmentPolicy != null)
			{
				GameUtils.Settlement.FormatWorkplacePriority(assignmentPolicy, PopulationManagementPanel.AllWorkplaceTypes, GameUtils.StringBuilder);
			}
			else if (priorityOrderedWorkplaces != null)
			{
				GameUtils.Settlement.FormatWorkplacePriority(priorityOrderedWorkplaces, PopulationManagementPanel.AllWorkplaceTypes, GameUtils.StringBuilder);
			}
			else
			{
				GameUtils.StringBuilder.Append(FailureUtils.GenerateFailures(UIFailureFlags.UnknownPolicy).Translate());
			}
			
			return GameUtils.StringBuilder.ToString();
		}

		/// <summary>
		/// Uses the taller content table. For example, left 120 and right 90 give 120. If the show
		/// animator drives the height, only its target Max changes; when the row is already visible
		/// the animation jumps to its end so the new height applies at once. Without an animator
		/// item the height is set directly.
		/// </summary>
		private void SetupHeight()
		{
			float height = Mathf.Max(this.leftContentTable.UITransform.Height, this.rightContentTable.UITransform.Height);

			var animationItem = this.ShowAnimator.FindItem<float>(Styles.ItemIdentifiers.Height, this.UITransform);
			if (animationItem != null)
			{
				animationItem.Max = height;

				if (this.Visibility == UIAbstractShowable.VisibilityState.Visible)
				{
					this.ShowAnimator.ResetToEnd(true);
				}
			}
			else
			{
				this.UITransform.Height = height;
			}
		}
		#region Outputs

		/// <summary>
		/// Output items are assigned by child order: the first four children get food, industry,
		/// money and science in that sequence, so this order must match the four RefreshOutputItems
		/// calls.
		/// </summary>
		private void LoadOutputItems()
		{
			int numberOfOutputItems = 4; // Food, Industry, Money, Science

			this.outputItemsGroup.ReserveChildren(numberOfOutputItems, this.outputItemSample.transform, "Item");
			AllSettlementsWindow_SettlementItem_OutputItem[] outputItems = this.outputItemsGroup.GetComponentsInChildren<AllSettlementsWindow_SettlementItem_OutputItem>();

			int index = 0;
			this.foodOutputItem = outputItems[index++];
			this.foodOutputItem.LoadIfNecessary();
			this.foodOutputItem.Bind(WorkplaceTypes.Food);

			this.industryOutputItem = outputItems[index++];
			this.industryOutputItem.LoadIfNecessary();
			this.industryOutputItem.Bind(WorkplaceTypes.Industry);

			this.moneyOutputItem = outputItems[index++];
			this.moneyOutputItem.LoadIfNecessary();
			this.moneyOutputItem.Bind(WorkplaceTypes.Money);

			this.scienceOutputItem = outputItems[index++];
			this.scienceOutputItem.LoadIfNecessary();
			this.scienceOutputItem.Bind(WorkplaceTypes.Science);

			// Remaining items (None)
			for (int count = outputItems.Length; index < count; index++)
			{
				outputItems[index].UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// The null-conditional calls let this run even when LoadOutputItems never assigned the
		/// fields.
		/// </summary>
		private void UnloadOutputItems()
		{
			this.foodOutputItem?.Unbind();
			this.foodOutputItem = null;

			this.industryOutputItem?.Unbind();
			this.industryOutputItem = null;

			this.moneyOutputItem?.Unbind();
			this.moneyOutputItem = null;

			this.scienceOutputItem?.Unbind();
			this.scienceOutputItem = null;
		}
		#endregion

		#region Assignment Policy

		/// <summary>
		/// Policies come from the database when it is bound. A null entry is then added and
		/// disabled: it can be shown as the selection when a settlement's policy is unknown, but
		/// the player cannot pick it. The handler is subscribed last and removed first in
		/// UnloadAssignmentPolicyDroplist.
		/// </summary>
		private void LoadAssignmentPolicyDroplist()
		{
			this.assignmentPolicyDroplist.Configure(BindAssignmentPolicyDroplistItem, UnbindAssignmentPolicyDroplistItem);

			var database = Databases.GetDatabase<PopulationAssignmentPolicyDefinition>(throwExceptionIfNotBounded: false);
			if (database != null)
			{
				foreach (PopulationAssignmentPolicyDefinition assignmentPolicy in database)
				{
					this.assignmentPolicyDroplist.AddEntry(assignmentPolicy);
				}
			}

			this.assignmentPolicyDroplist.AddEntry(null);
			this.assignmentPolicyDroplist.EnableEntry(null, false);

			this.assignmentPolicyDroplist.SelectionChange += AssignmentPolicyDroplist_SelectionChange;
		}

		private void UnloadAssignmentPolicyDroplist()
		{
			this.assignmentPolicyDroplist.SelectionChange -= AssignmentPolicyDroplist_SelectionChange;
			this.assignmentPolicyDroplist.ClearEntries();
		}
		#endregion

		#region Refresh items

		private void RefreshOutputItems(ref AdvancedSettlementInfo settlementInfo)
		{
			this.foodOutputItem.RefreshFood(ref settlementInfo);
			this.industryOutputItem.RefreshIndustry(ref settlementInfo);
			this.moneyOutputItem.RefreshMoney(ref settlementInfo);
			this.scienceOutputItem.RefreshScience(ref settlementInfo);
		}

		/// <summary>
		/// The droplist is shown only for cities. When the policy-controlled automation flag is
		/// set, it is made non-interactive and its selection is not synced. The policy resolves to
		/// null when the name is empty, the database is unbound or the name is missing. The
		/// selection and tooltip are rewritten only when the policy differs from the current
		/// selection or the tooltip is empty. The selection handler and Reset both empty the
		/// tooltip to force that rewrite.
		/// </summary>
		private void RefreshPopulationAssignmentPolicies(ref AdvancedSettlementInfo settlementInfo)
		{
			// Active only for cities
			bool activated = settlementInfo.SettlementStatus == SettlementStatuses.City;
			this.assignmentPolicyDroplist.UITransform.VisibleSelf = activated;
			if (!activated)
			{
				return;
			}

			bool interactive = (settlementInfo.CityFlags & CityFlags.AutomationOwnership_PolicyControlled) == 0;
			this.assignmentPolicyDroplist.UITransform.InteractiveSelf = interactive;
			if (!interactive)
			{
				return;
			}

			var policy = !StaticString.IsNullOrEmpty(settlementInfo.PopulationAssignmentPolicyDefinitionName) 
				? Databases.GetDatabase<PopulationAssignmentPolicyDefinition>(throwExceptionIfNotBounded: false)?.GetValue(settlementInfo.PopulationAssignmentPolicyDefinitionName) 
				: null;

			var currentlySelectedPolicy = this.assignmentPolicyDroplist.SelectedEntry as PopulationAssignmentPolicyDefinition;
			if (policy != currentlySelectedPolicy || string.IsNullOrEmpty(this.assignmentPolicyTooltip.Message))
			{
				this.assignmentPolicyDroplist.SelectEntry(policy, true, true);
				this.assignmentPolicyTooltip.Message = AllSettlementsWindow_SettlementItem_Advanced.FormatAssignmentPolicyTooltip(policy, settlementInfo.PriorityOrderedWorkplaces);
			}
		}

		/// <summary>
		/// Lays out the visible status categories in sorted order and reuses items that already
		/// show the same category. Categories are added until the accumulated width runs past the
		/// table width. The one that overflows becomes a summary slot.
		/// </summary>
		private void RefreshStatusItems(ref EntityStatusSummary statusSummary)
		{
			bool activated = statusSummary.VisibleCount > 0;
			this.statusGroup.VisibleSelf = activated;

			if (!activated)
			{
				ReleaseStatusItems(0);
				return;
			}

			// The shared one-slot parameter array is overwritten on each call, so it only holds
			// this count until Localize reads it.
			TextUtils.LocalizationParametersByLength[1][0] = new Framework.Localization.LocalizedStringParameter
			{
				FloatValue = statusSummary.VisibleCount,
				StringValue = statusSummary.VisibleCount.ToString(),
			};
			this.statusTitle.Text = TextUtils.Localize("%AllSettlementsWindowStatusTitle", TextUtils.LocalizationParametersByLength[1]);

			statusSummary.CopyTo(ref this.sortedCategoryInfo);
			this.sortedCategoryInfoLength = statusSummary.Count;
			AllocFreeSorter.Sort(this.sortedCategoryInfo, this.sortedCategoryInfoLength, GameUtils.Comparers.CompareStatusCategoryInfoRef);

			// Allocate remaining width for dynamic number of percent summary slots
			this.statusItemsTable.UITransform.LeftAnchor = this.statusItemsTable.UITransform.LeftAnchor.SetOffset(this.statusTitle.TextWidthWithMargins + this.statusItemsTable.Spacing);
			float remainingWidth = this.statusItemsTable.UITransform.Width;
			bool overflow = false;
			
			int numberOfItems = 0;
			int i = 0;
			for (; i < this.sortedCategoryInfoLength; i++)
			{
				ref var categoryInfo = ref this.sortedCategoryInfo[i];
				if (categoryInfo.Hidden)
				{
					continue;
				}

				AllSettlementsWindow_SettlementItem_StatusItem statusItem = null;
				// The search starts at numberOfItems because earlier slots are already placed in
				// this pass. For example, with old items [A,B,C] and new order [B,A]: B is found
				// at 1 and that slot becomes null, then B is inserted at 0, giving [B,A,null,C]. A
				// is found at 1 and is moved the same way, giving [B,A,null,null,C].
				// ReleaseStatusItems(2) then frees C and trims the list to [B,A].
				int itemIndex = IndexOfStatusItem(categoryInfo.CategoryName, numberOfItems);
				if (itemIndex >= 0)
				{
					statusItem = this.currentStatusItems[itemIndex];
					this.currentStatusItems[itemIndex] = null;
				}
				else
				{
					statusItem = this.statusItemsPool.GetOrCreateItem(false);
					statusItem.Bind(ref categoryInfo, this.settlementGuid);
				}

				// i is the category's position in the sorted array, not its position among the
				// shown items, because hidden categories are skipped.
				statusItem.Refresh(ref categoryInfo, i);
				this.currentStatusItems.Insert(numberOfItems++, statusItem);

				float itemWidth = statusItem.TextWidthWithMargin;
				if (numberOfItems - 1 < statusSummary.VisibleCount)
				{
					itemWidth += this.statusItemsTable.Spacing;
				}

				// The item that does not fit is still kept, and its width is still subtracted, so
				// remainingWidth goes negative by the shortfall. For example, 100 available with
				// items 40, 40, 40 leaves 20, then -20 after the third, which becomes the summary
				// slot.
				if (remainingWidth < itemWidth)
				{
					remainingWidth -= itemWidth;
					overflow = true;
					break;
				}

				remainingWidth -= itemWidth;
			}

			// Frees any old items that were not reused and trims the list to the items placed this
			// pass.
			ReleaseStatusItems(numberOfItems);

			// Sibling order is set so that the table lays items out in list order.
			for (int index = 0; index < numberOfItems; index++)
			{
				this.currentStatusItems[index].transform.SetSiblingIndex(index);
			}

			if (overflow == true)
			{
				BindStatusSummaryItem(ref statusSummary, i, numberOfItems, remainingWidth);
			}
		}

		/// <summary>
		/// Linear search from startingIndex that skips null slots; returns -1 when no item shows
		/// that category.
		/// </summary>
		private int IndexOfStatusItem(StaticString categoryName, int startingIndex)
		{
			int count = this.currentStatusItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				var existingItem = this.currentStatusItems[i];
				if (existingItem != null && existingItem.StatusCategoryName == categoryName)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Unbinds and pools each non-null item from startingIndex onward, then removes those
		/// slots; 0 empties the list.
		/// </summary>
		private void ReleaseStatusItems(int startingIndex)
		{
			int endIndex = this.currentStatusItems.Count;
			for (int i = startingIndex; i < endIndex; i++)
			{
				var item = this.currentStatusItems[i];
				if (item != null)
				{
					item.Unbind();
					this.statusItemsPool.ReleaseItem(item);
				}
			}
			this.currentStatusItems.RemoveRange(startingIndex, endIndex - startingIndex);
		}

		/// <summary>
		/// Turns the last placed item into a summary starting at its category index, after adding
		/// its width back. In the example above, -20 + 40 leaves 20. While the summary text is
		/// wider than the space left and other items remain, the item just before it is freed. Its
		/// width plus spacing is reclaimed and the summary start moves back to that item's index.
		/// With 20 left, a summary 30 wide and a previous item 35 wide with spacing 5, one removal
		/// leaves 60 and the loop stops.
		/// </summary>
		private void BindStatusSummaryItem(ref EntityStatusSummary statusSummary, int statusCategoryIndex, int numberOfItems, float remainingWidth)
		{
			var summaryStatusItem = this.currentStatusItems[numberOfItems - 1];

			float itemWidth = summaryStatusItem.TextWidthWithMargin;
			// Margin is added to every alone status, except the summary
			if (numberOfItems < statusSummary.VisibleCount)
			{
				itemWidth += this.statusItemsTable.Spacing;
			}
			statusCategoryIndex = summaryStatusItem.StatusCategoryIndex;
			remainingWidth += itemWidth;

			summaryStatusItem.BindSummary(this.sortedCategoryInfo, this.sortedCategoryInfoLength, statusCategoryIndex);
			while (remainingWidth < summaryStatusItem.TextWidthWithMargin && this.currentStatusItems.Count > 1)
			{
				var statusItem = this.currentStatusItems[numberOfItems - 2];
				statusCategoryIndex = statusItem.StatusCategoryIndex;
				remainingWidth += statusItem.TextWidthWithMargin + this.statusItemsTable.Spacing;

				statusItem.Unbind();
				this.statusItemsPool.ReleaseItem(statusItem);
				this.currentStatusItems.RemoveAt(numberOfItems - 2);

				--numberOfItems;
				summaryStatusItem.BindSummary(this.sortedCategoryInfo, this.sortedCategoryInfoLength, statusCategoryIndex);
			}

			summaryStatusItem.BindSummaryTooltip(this.sortedCategoryInfo, this.sortedCategoryInfoLength, statusCategoryIndex);
		}

		/// <summary>
		/// With a construction under way, the gauge main value is the percent invested and the next
		/// value adds this turn's gain: 40 plus 15 shows 40 and 55. With none, the portrait is
		/// emptied, the tooltip shows the empty-queue text key and the gauge is hidden.
		/// </summary>
		private void RefreshCurrentConstruction(ref ConstructionInfo currentConstructionInfo)
		{
			StaticString constructibleDefinitionName = currentConstructionInfo.ConstructibleDefinitionName;
			if (!StaticString.IsNullOrEmpty(constructibleDefinitionName))
			{
				this.currentConstructionPortrait.Refresh(GameUtils.GetConstructibleDefinition(constructibleDefinitionName));
				this.currentConstructionPortrait.ConstructibleTexture = DataUtils.GetImage(constructibleDefinitionName, DataUtils.ImageSize.Small);
				this.currentConstructionPortrait.HideConstructibleImage = false;

				this.currentConstructionTooltipTarget.Refresh(ref currentConstructionInfo);
				this.currentConstructionTooltip.Bind(TooltipUtils.Constructible, this.currentConstructionTooltipTarget, this);
				
				this.currentConstructionProgress.MainValue = (float)currentConstructionInfo.ProductionInvestedInPercent;
				this.currentConstructionProgress.NextValue = (float)(currentConstructionInfo.ProductionInvestedInPercent + currentConstructionInfo.ProductionGainInPercent);
				this.currentConstructionProgress.UITransform.VisibleSelf = true;
			}
			else
			{
				this.currentConstructionPortrait.Refresh(null);
				this.currentConstructionPortrait.HideConstructibleImage = true;

				this.currentConstructionTooltip.Unbind(true);
				this.currentConstructionTooltipTarget.Clear();

				this.currentConstructionTooltip.Message = "%SettlementScreenSettlementConstructionQueueEmptyTitle";
				this.currentConstructionProgress.UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Counts resources by summing AccessLevel, with a null array counting as zero; levels 1, 0
		/// and 2 give a title count of 3. The list stays hidden unless the total is positive.
		/// </summary>
		private void RefreshResources(SettlementResourceInfo[] allResourceInfo)
		{
			FixedPoint numberOfResources = 0;
			int numberOfResourceInfos = allResourceInfo?.Length ?? 0;
			for (int index = 0; index < numberOfResourceInfos; index++)
			{
				numberOfResources += allResourceInfo[index].AccessLevel;
			}

			bool activated = numberOfResources > 0;
			this.resourcesList.UITransform.VisibleSelf = activated;
			if (!activated)
			{
				return;
			}
			
			TextUtils.LocalizationParametersByLength[1][0] = new Framework.Localization.LocalizedStringParameter
			{
				FloatValue = (float)numberOfResources,
				StringValue = numberOfResources.Format(),
			};
			this.resourceTitle.Text = TextUtils.Localize("%AllSettlementsWindowResourceTitle", TextUtils.LocalizationParametersByLength[1]);

			this.resourcesList.Refresh(allResourceInfo);
		}
		#endregion

		/// <summary>
		/// The disabled null placeholder is ignored. Any other choice posts an order to the sandbox
		/// with this row's GUID, and the UI catches up when Refresh reports the new policy name.
		/// </summary>
		private void AssignmentPolicyDroplist_SelectionChange(IUIDropList source, int index)
		{
			var policy = this.assignmentPolicyDroplist.SelectedEntry as PopulationAssignmentPolicyDefinition;
			if (policy != null)
			{
				this.assignmentPolicyTooltip.Message = string.Empty; // Empty tooltip for now, it will be updated by RefreshPopulationAssignmentPolicies when the PopulationAssignmentPolicyDefinitionName is actually changed
				SandboxManager.PostOrder(new OrderSetAssignmentPolicyDefinition
				{
					SettlementGUID = this.settlementGuid,
					PopulationAssignmentPolicyDefinitionName = policy.Name,
				});
			}
		}
	}
}
