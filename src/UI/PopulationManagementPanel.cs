/*
 * Shows a settlement's output per workplace type (food, industry, money, science), previews the
 * effect of moving population between workplaces, and posts the actual move order. Refresh
 * rebuilds the current figures from the settlement cursor snapshot into a fixed array, then, if a
 * preview request has succeeded, copies that array into a second one and overwrites the previewed
 * fields before handing both to the child groups. Preview operations move through three slots: the
 * one in flight, the last successful one still on display, and a queue of dismissed operations
 * that are reused. Sending an order, cancelling a preview or hiding the panel drops both live
 * previews, and PostLoad must run before Refresh so the child groups are ready.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class PopulationManagementPanel : UIShowable
	{
		/// <summary>
		/// One row of figures for a single workplace type; only the food row fills the growth
		/// fields, which stay zero for the others.
		/// </summary>
		public struct OutputData
		{
			public FixedPoint Value;

			public int ValuePerPop;

			public string ValuePerPopProperty;

			public int Pop;

			public int MaxPop;

			public StaticString PublicOrderEffectDefinition;

			public FixedPoint PublicOrderGainInPercent;

			public FixedPoint PublicOrderTarget;

			public bool PublicOrderUsesDebug;

			public FixedPoint GrowthStockInPercent;

			public FixedPoint GrowthGainInPercent;

			public bool IsVisible;

			/// <summary>
			/// Copies the growth fields and clamps the stock into 0..1 with a warning, so a stock
			/// of 1.2 becomes 1. With zero gain it returns 0 pops added and -1 turns; otherwise
			/// MathsUtils.ComputeNetDetails works them out against a threshold of One.
			/// </summary>
			public void ComputeGrowthData(out FixedPoint growthGain, out FixedPoint growthStock, out int numberOfPopAdded, out int turnUntilNextPop)
			{
				growthGain = GrowthGainInPercent;
				growthStock = GrowthStockInPercent;
				if (growthStock < FixedPoint.Zero || growthStock > FixedPoint.One)
				{
					Diagnostics.LogWarning($"GrowthStockInPercent is invalid: {growthStock}. Clamp01.");
					growthStock = FixedPoint.Clamp(growthStock, FixedPoint.Zero, FixedPoint.One);
				}
				numberOfPopAdded = 0;
				turnUntilNextPop = -1;
				if (growthGain != FixedPoint.Zero)
				{
					MathsUtils.ComputeNetDetails(growthGain, growthStock, FixedPoint.One, out numberOfPopAdded, out turnUntilNextPop);
				}
			}
		}

		public static readonly StaticString PreviewTag = new StaticString("Preview");

		public static readonly StaticString[] PreviewTags = new StaticString[1] { PreviewTag };

		/// <summary>
		/// Array sizes come from this length, while the refresh methods write fixed slots 0 to 3
		/// and SendOrder indexes by (int)WorkplaceTypes, so the two only agree if each enum value
		/// equals its position here.
		/// </summary>
		public static readonly WorkplaceTypes[] AllWorkplaceTypes = new WorkplaceTypes[4]
		{
			WorkplaceTypes.Food,
			WorkplaceTypes.Industry,
			WorkplaceTypes.Money,
			WorkplaceTypes.Science
		};

		[SerializeField]
		private PopulationManagementPanel_OutputsGroup outputsGroup;

		[SerializeField]
		private PopulationManagementPanel_PopulationAssignationPanel populationAssignation;

		[SerializeField]
		private PopulationManagementPanel_AdvancedOutputsGroup advancedOutputsGroup;

		[SerializeField]
		private UITransform footerGroup;

		[SerializeField]
		private PopulationManagementPanel_ResourcesGroup cityResourcesGroup;

		[SerializeField]
		private UITransform campResourcesGroup;

		[SerializeField]
		private PopulationManagementPanel_ResourcesGroup campStrategicResourcesGroup;

		[SerializeField]
		private PopulationManagementPanel_ResourcesGroup campLuxuriesResourcesGroup;

		[SerializeField]
		private PopulationManagementPanel_SettlementActions actionsGroup;

		[SerializeField]
		private UIToggle expandButton;

		/// <summary>
		/// Reused on every refresh rather than reallocated; holds the figures as they stand now.
		/// </summary>
		private OutputData[] allOutputDataPerWorkplaceTypes = new OutputData[AllWorkplaceTypes.Length];

		/// <summary>
		/// Current figures with the previewed fields overwritten, filled only when a preview is
		/// available.
		/// </summary>
		private OutputData[] allOutputPreviewPerWorkplaceTypes = new OutputData[AllWorkplaceTypes.Length];

		/// <summary>
		/// The most recent successful preview, kept on display while a newer request is still
		/// pending.
		/// </summary>
		private SettlementOutputsPreviewAsyncOperation lastPreviewAsyncOperation;

		private SettlementOutputsPreviewAsyncOperation currentPreviewAsyncOperation;

		/// <summary>
		/// Dismissed operations land here through AsyncOperation_Dismissed and are taken back out
		/// by StartAsyncOperation.
		/// </summary>
		private Queue<SettlementOutputsPreviewAsyncOperation> dismissedPreviewOperations = new Queue<SettlementOutputsPreviewAsyncOperation>();

		public static void FormatPreview(ref LocalizedStringParameter locParam)
		{
			locParam.Prefix = TextUtils.ColorFormattingBeginTag(TextUtils.InteractiveColorHexa) + TextUtils.BoldFormattingBeginTag;
			locParam.Suffix = TextUtils.ColorFormattingEndTag + TextUtils.BoldFormattingEndTag;
		}

		/// <summary>
		/// Passes this panel to populationAssignation, the only child given a reference back to it.
		/// </summary>
		public void PostLoad()
		{
			outputsGroup.PostLoad();
			populationAssignation.PostLoad(this);
			advancedOutputsGroup.PostLoad();
			actionsGroup.PostLoad();
			cityResourcesGroup.PostLoad();
			campStrategicResourcesGroup.PostLoad();
			campLuxuriesResourcesGroup.PostLoad();
		}

		public void PreUnload()
		{
			actionsGroup.PreUnload();
			cityResourcesGroup.PreUnload();
			campStrategicResourcesGroup.PreUnload();
			campLuxuriesResourcesGroup.PreUnload();
			advancedOutputsGroup.PreUnload();
			populationAssignation.PreUnload();
			outputsGroup.PreUnload();
		}

		public void OnPresentationStarted()
		{
			// The expand toggle is turned on each time the presentation starts.
			expandButton.State = true;
		}

		public void OnPresentationShuttingDown()
		{
		}

		public void Refresh()
		{
			// Non-city settlements take the camp layout throughout this method.
			bool isCity = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementStatus == SettlementStatuses.City;
			RefreshAllDataPerWorkplaceTypes();
			expandButton.UITransform.VisibleSelf = isCity;
			bool state = expandButton.State;
			// The assignation view is expanded only for a city with the toggle on; the second flag
			// tells it the settlement is not a city.
			populationAssignation.UpdateVisibility(isCity && state, !isCity);
			SettlementOutputsPreviewAsyncOperation settlementOutputsPreviewAsyncOperation = null;
			// A finished current request is promoted: the older shown preview is dismissed, the
			// new one becomes the shown one, and the slot is cleared so later refreshes reuse it.
			if (currentPreviewAsyncOperation != null && currentPreviewAsyncOperation.Status == AsyncStatus.Success)
			{
				settlementOutputsPreviewAsyncOperation = currentPreviewAsyncOperation;
				lastPreviewAsyncOperation?.Dismiss();
				lastPreviewAsyncOperation = currentPreviewAsyncOperation;
				currentPreviewAsyncOperation = null;
			}
			else if (lastPreviewAsyncOperation != null)
			{
				// While a request is still pending or has failed, the previous successful preview
				// keeps being shown.
				settlementOutputsPreviewAsyncOperation = lastPreviewAsyncOperation;
			}
			if (settlementOutputsPreviewAsyncOperation != null)
			{
				// Must run after RefreshAllDataPerWorkplaceTypes, because the preview starts as a
				// copy of the current figures.
				RefreshAllPreviewsPerWorkplaceType(settlementOutputsPreviewAsyncOperation);
				outputsGroup.Refresh(allOutputDataPerWorkplaceTypes, allOutputPreviewPerWorkplaceTypes);
				populationAssignation.Refresh(allOutputDataPerWorkplaceTypes, allOutputPreviewPerWorkplaceTypes);
				advancedOutputsGroup.Refresh(allOutputDataPerWorkplaceTypes, allOutputPreviewPerWorkplaceTypes);
			}
			else
			{
				outputsGroup.Refresh(allOutputDataPerWorkplaceTypes);
				populationAssignation.Refresh(allOutputDataPerWorkplaceTypes);
				advancedOutputsGroup.Refresh(allOutputDataPerWorkplaceTypes);
			}
			cityResourcesGroup.UITransform.VisibleSelf = isCity;
			campResourcesGroup.VisibleSelf = !isCity;
			bool hasResources = false;
			if (isCity)
			{
				hasResources = cityResourcesGroup.Refresh(Snapshots.SettlementCursorSnapshot.PresentationData.ResourceInfo);
			}
			else
			{
				// For camps the two resource groups are OR-ed, so the footer shows if either has
				// content.
				hasResources |= campStrategicResourcesGroup.Refresh(Snapshots.SettlementCursorSnapshot.PresentationData.ResourceInfo);
				hasResources |= campLuxuriesResourcesGroup.Refresh(Snapshots.SettlementCursorSnapshot.PresentationData.ResourceInfo);
			}
			bool hasActions = actionsGroup.Refresh();
			actionsGroup.UITransform.VisibleSelf = hasActions;
			// The footer shows only when the resources or actions group has something to show.
			footerGroup.VisibleSelf = hasResources || hasActions;
			RefreshStampTags(isCity, state);
		}

		/// <summary>
		/// Cancels any request in flight before starting a new one; the shown preview stays until
		/// the new one succeeds.
		/// </summary>
		internal void RequestPreview(WorkplaceTypes originWorkplace, WorkplaceTypes destinationWorkplace, uint count)
		{
			currentPreviewAsyncOperation?.Cancel();
			currentPreviewAsyncOperation = StartAsyncOperation(originWorkplace, destinationWorkplace, count);
		}

		internal void CancelPreview()
		{
			currentPreviewAsyncOperation?.Cancel();
			currentPreviewAsyncOperation = null;
			lastPreviewAsyncOperation?.Dismiss();
			lastPreviewAsyncOperation = null;
			Refresh();
		}

		/// <summary>
		/// Clamps count to what the origin holds and the destination has room for. Example: origin
		/// Pop 3, destination MaxPop 5 with Pop 4, count 10 gives min(3,10)=3, then min(1,3)=1.
		/// </summary>
		internal void SendOrder(WorkplaceTypes originWorkplace, WorkplaceTypes destinationWorkplace, int count)
		{
			ref OutputData originOutput = ref allOutputDataPerWorkplaceTypes[(int)originWorkplace];
			ref OutputData destinationOutput = ref allOutputDataPerWorkplaceTypes[(int)destinationWorkplace];
			count = Mathf.Min(originOutput.Pop, count);
			count = Mathf.Min(destinationOutput.MaxPop - destinationOutput.Pop, count);
			// Both previews are dropped before the order goes out, since they describe the
			// assignment before the move.
			currentPreviewAsyncOperation?.Cancel();
			currentPreviewAsyncOperation = null;
			lastPreviewAsyncOperation?.Dismiss();
			lastPreviewAsyncOperation = null;
			// A zero or negative result, such as a full destination, sends nothing and only
			// refreshes.
			if (count > 0)
			{
				SandboxManager.PostAndTrackOrder(new OrderMoveWorkplacePopulation
				{
					SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
					OriginWorkplaceType = originWorkplace,
					DestinationWorkplaceType = destinationWorkplace,
					PopulationDiff = (uint)count
				}).UponCancel(OrderMoveWorkplacePopulation_UponCancel).UponException(OrderMoveWorkplacePopulation_UponException);
			}
			else
			{
				Refresh();
			}
		}

		/// <summary>
		/// The toggle is loaded before the base load and subscribed after it.
		/// </summary>
		protected override void Load()
		{
			expandButton.LoadIfNecessary();
			base.Load();
			expandButton.Switch += ExpandButton_Switch;
		}

		protected override void Unload()
		{
			expandButton.Switch -= ExpandButton_Switch;
			base.Unload();
		}

		/// <summary>
		/// Clears the population-assignation markers in the mouse markers window and drops both
		/// previews so nothing is left pending while hidden.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			WindowsUtils.GetWindow<MouseMarkersWindow>().PopulationAssignation.Clear();
			currentPreviewAsyncOperation?.Cancel();
			currentPreviewAsyncOperation = null;
			lastPreviewAsyncOperation?.Dismiss();
			lastPreviewAsyncOperation = null;
		}

		private void RefreshAllDataPerWorkplaceTypes()
		{
			// Clearing first resets the growth fields of the non-food rows, which are never
			// written below.
			Array.Clear(allOutputDataPerWorkplaceTypes, 0, AllWorkplaceTypes.Length);
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			presentationData.ExtractModesInfo(out var isIndustryVisible, out var isScienceVisible, out var isMoneyVisible);
			ref OutputData foodOutput = ref allOutputDataPerWorkplaceTypes[0];
			foodOutput.IsVisible = true;
			// Food always shows its net growth; the other outputs show zero when their mode is not
			// visible, though their per-pop gain and slot count are still filled.
			foodOutput.Value = presentationData.GrowthNet;
			foodOutput.ValuePerPop = presentationData.FoodWorkplaceGainPerPopulation;
			// The per-pop value is paired with the name of the snapshot property it came from.
			foodOutput.ValuePerPopProperty = "FoodWorkplaceGainPerPopulation";
			foodOutput.Pop = presentationData.PopulationAssignedToFood;
			foodOutput.MaxPop = presentationData.FoodWorkplaceNumberOfSlots;
			foodOutput.GrowthGainInPercent = presentationData.GrowthGainInPercent;
			foodOutput.GrowthStockInPercent = presentationData.GrowthStockInPercent;
			ref OutputData industryOutput = ref allOutputDataPerWorkplaceTypes[1];
			industryOutput.IsVisible = true;
			industryOutput.Value = (isIndustryVisible ? presentationData.ProductionNet : FixedPoint.Zero);
			industryOutput.ValuePerPop = presentationData.IndustryWorkplaceGainPerPopulation;
			industryOutput.ValuePerPopProperty = "IndustryWorkplaceGainPerPopulation";
			industryOutput.Pop = presentationData.PopulationAssignedToIndustry;
			industryOutput.MaxPop = presentationData.IndustryWorkplaceNumberOfSlots;
			ref OutputData moneyOutput = ref allOutputDataPerWorkplaceTypes[2];
			moneyOutput.IsVisible = true;
			moneyOutput.Value = (isMoneyVisible ? presentationData.MoneyNet : FixedPoint.Zero);
			moneyOutput.ValuePerPop = presentationData.MoneyWorkplaceGainPerPopulation;
			moneyOutput.ValuePerPopProperty = "MoneyWorkplaceGainPerPopulation";
			moneyOutput.Pop = presentationData.PopulationAssignedToMoney;
			moneyOutput.MaxPop = presentationData.MoneyWorkplaceNumberOfSlots;
			ref OutputData scienceOutput = ref allOutputDataPerWorkplaceTypes[3];
			scienceOutput.IsVisible = true;
			scienceOutput.Value = (isScienceVisible ? presentationData.ScienceNet : FixedPoint.Zero);
			scienceOutput.ValuePerPop = presentationData.ScienceWorkplaceGainPerPopulation;
			scienceOutput.ValuePerPopProperty = "ScienceWorkplaceGainPerPopulation";
			scienceOutput.Pop = presentationData.PopulationAssignedToScience;
			scienceOutput.MaxPop = presentationData.ScienceWorkplaceNumberOfSlots;
		}

		private void RefreshAllPreviewsPerWorkplaceType(SettlementOutputsPreviewAsyncOperation asyncOperation)
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			presentationData.ExtractModesInfo(out var isIndustryVisible, out var isScienceVisible, out var isMoneyVisible);
			Array.Clear(allOutputPreviewPerWorkplaceTypes, 0, AllWorkplaceTypes.Length);
			// Starts from the current figures so MaxPop, ValuePerPop, the property name and the
			// growth stock carry over; only Value, Pop and the food growth gain come from the
			// preview request.
			Array.Copy(allOutputDataPerWorkplaceTypes, allOutputPreviewPerWorkplaceTypes, AllWorkplaceTypes.Length);
			RequestSettlementOutputsPreview settlementOutputsPreviewRequest = asyncOperation.SettlementOutputsPreviewRequest;
			ref OutputData foodOutput = ref allOutputPreviewPerWorkplaceTypes[0];
			foodOutput.Value = settlementOutputsPreviewRequest.GrowthNet;
			foodOutput.Pop = settlementOutputsPreviewRequest.PopulationAssignedToFood;
			foodOutput.GrowthGainInPercent = settlementOutputsPreviewRequest.GrowthGainInPercent;
			ref OutputData industryOutput = ref allOutputPreviewPerWorkplaceTypes[1];
			// The same mode visibility rules as the current figures apply, so both arrays compare
			// like for like.
			industryOutput.Value = (isIndustryVisible ? settlementOutputsPreviewRequest.ProductionNet : FixedPoint.Zero);
			industryOutput.Pop = settlementOutputsPreviewRequest.PopulationAssignedToIndustry;
			ref OutputData moneyOutput = ref allOutputPreviewPerWorkplaceTypes[2];
			moneyOutput.Value = (isMoneyVisible ? settlementOutputsPreviewRequest.MoneyNet : FixedPoint.Zero);
			moneyOutput.Pop = settlementOutputsPreviewRequest.PopulationAssignedToMoney;
			ref OutputData scienceOutput = ref allOutputPreviewPerWorkplaceTypes[3];
			scienceOutput.Value = (isScienceVisible ? settlementOutputsPreviewRequest.ScienceNet : FixedPoint.Zero);
			scienceOutput.Pop = settlementOutputsPreviewRequest.PopulationAssignedToScience;
		}

		private void RefreshStampTags(bool isCity, bool isExpanded)
		{
			StampUtils.RefreshTagsIfLoaded(ref Stamp, delegate(ref UIStamp stamp)
			{
				PopulationManagementPanel_Tagger(ref stamp, isCity, isExpanded);
			});
		}

		/// <summary>
		/// Cities get the expanded tag only while expanded; every non-city settlement gets the
		/// outpost tag.
		/// </summary>
		private void PopulationManagementPanel_Tagger(ref UIStamp stamp, bool isCity, bool isExpanded)
		{
			if (isCity)
			{
				if (isExpanded)
				{
					stamp.AddTag(HelpLayerTags.ExpandedTag);
				}
			}
			else
			{
				stamp.AddTag(HelpLayerTags.OutpostTag);
			}
		}

		/// <summary>
		/// Takes a dismissed operation from the queue when one exists, otherwise creates one wired
		/// to AsyncOperation_Dismissed. Completion and exception handlers are attached again on
		/// every start, reused or new.
		/// </summary>
		private SettlementOutputsPreviewAsyncOperation StartAsyncOperation(WorkplaceTypes originWorkplace, WorkplaceTypes destinationWorkplace, uint count)
		{
			SettlementOutputsPreviewAsyncOperation settlementOutputsPreviewAsyncOperation = null;
			if (dismissedPreviewOperations.Count > 0)
			{
				settlementOutputsPreviewAsyncOperation = dismissedPreviewOperations.Dequeue();
			}
			else
			{
				settlementOutputsPreviewAsyncOperation = new SettlementOutputsPreviewAsyncOperation(AsyncOperation_Dismissed);
			}
			settlementOutputsPreviewAsyncOperation.Start(Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID, originWorkplace, destinationWorkplace, count);
			settlementOutputsPreviewAsyncOperation.UponCompletion(AsyncOperation_Completed).UponException(AsyncOperation_Exception);
			return settlementOutputsPreviewAsyncOperation;
		}

		private void AsyncOperation_Dismissed(RequestAsyncOperation asyncOperation)
		{
			// The cast holds because this callback is only given to preview operations created in
			// StartAsyncOperation.
			dismissedPreviewOperations.Enqueue((SettlementOutputsPreviewAsyncOperation)asyncOperation);
		}

		/// <summary>
		/// Refresh is what promotes the finished request to the shown preview.
		/// </summary>
		private void AsyncOperation_Completed(RequestAsyncOperation asyncOperation)
		{
			Refresh();
		}

		private void AsyncOperation_Exception(RequestAsyncOperation asyncOperation, Exception exception)
		{
			// Dismisses the in-flight request and clears it, so Refresh falls back to the last
			// successful preview.
			currentPreviewAsyncOperation?.Dismiss();
			currentPreviewAsyncOperation = null;
		}

		private void ExpandButton_Switch(IUIToggle source, bool state)
		{
			Refresh();
		}

		private void OrderMoveWorkplacePopulation_UponCancel()
		{
			Refresh();
		}

		private void OrderMoveWorkplacePopulation_UponException(Exception exception)
		{
			// A failed move order is logged and the panel redrawn from the snapshot.
			Diagnostics.LogException(exception);
			Refresh();
		}
	}
}
