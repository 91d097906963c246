/*
 * Shows the purchase panel for one trade road offered by another empire. It reads the chosen
 * extractor from the diplomatic cursor snapshot and looks it up in the available trade road
 * snapshot. PostLoad creates a transport mode item for each non-None path type and stores it at
 * that type's index. Refresh fills the labels, asks each item whether its path exists, selects the
 * cheapest one and builds the buy button tooltip. The selected path type, tile index and deposit
 * index are shared by Refresh, the item toggle callback and the buy handler, so PostLoad must run
 * before Refresh, and Refresh before a purchase.
 */
using System;
using System.Text;

using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using UnityEngine;




namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Presentation.Presentation;
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticTradePanel_SelectionPanel : UIShowable
	{
		/// <summary>
		/// Holds -1 until Refresh finds the trade road info, and again once the panel begins
		/// hiding.
		/// </summary>
		public int ExtractorTileIndex
		{
			get
			{
				return this.tileIndex;
			}
		}

		public void PostLoad()
		{
			// MaximumValue serves as the number of path types, so the array is indexed directly by
			// path type value and the None slot stays null.
			TradeRoadPathTypes pathTypeCount = TradeRoadPathTypes.MaximumValue;
			this.allTransportItemsPerPathType = new DiplomaticTradePanel_TransportModeItem[(int)pathTypeCount];
			// Three children are reserved, which assumes at most three path types other than None
			// lie below MaximumValue; more would index past transportModeItems.
			this.transportItemsGroup.ReserveChildren(3, this.transportItemSample.transform, "Item");
			DiplomaticTradePanel_TransportModeItem[] transportModeItems = this.transportItemsGroup.GetComponentsInChildren<DiplomaticTradePanel_TransportModeItem>();
			int itemIndex = 0;
			for (int i = 0; i < (int)pathTypeCount; i++)
			{
				TradeRoadPathTypes pathType = (TradeRoadPathTypes)i;
				if (pathType != TradeRoadPathTypes.None)
				{
					// itemIndex advances only for non-None types, so the k-th child goes to the
					// k-th non-None type; with None at 0 and types 1 to 3, children 0, 1 and 2
					// fill slots 1, 2 and 3.
					DiplomaticTradePanel_TransportModeItem transportModeItem = transportModeItems[itemIndex++];
					transportModeItem.Bind(pathType);
					transportModeItem.SwitchOn += new Action<TradeRoadPathTypes>(this.TransportModeItem_SwitchOn);
					this.allTransportItemsPerPathType[i] = transportModeItem;
				}
			}
		}

		public void PreUnload()
		{
			// The null check lets PreUnload run before PostLoad or twice in a row; null slots such
			// as None are skipped.
			for (int i = ((this.allTransportItemsPerPathType != null) ? this.allTransportItemsPerPathType.Length : 0), j = 0; j < i; j++)
			{
				DiplomaticTradePanel_TransportModeItem transportModeItem = this.allTransportItemsPerPathType[j];
				if (transportModeItem != null)
				{
					// Detaches the handler added in PostLoad so the item no longer calls into this
					// panel after unload.
					transportModeItem.SwitchOn -= new Action<TradeRoadPathTypes>(this.TransportModeItem_SwitchOn);
					transportModeItem.Unbind();
				}
			}
			this.allTransportItemsPerPathType = null;
		}

		/// <summary>
		/// Returns false when the cursor has no valid extractor or the extractor has no matching
		/// trade road; on success it fills every field and returns true.
		/// </summary>
		public bool Refresh()
		{
			SimulationEntityGUID extractorGuid = Snapshots.DiplomaticCursorSnapshot.PresentationData.ExtractorGuid;
			// Stored before the lookup because TryFindInfo matches on this field, and
			// TransportModeItem_SwitchOn later repeats the lookup with it.
			this.lastExtractorGuid = extractorGuid;
			if (!this.lastExtractorGuid.IsValid)
			{
				this.depositIndex = -1;
				return false;
			}
			AvailableTradeRoadInfo availableTradeRoadInfo;
			if (!this.TryFindInfo(out availableTradeRoadInfo))
			{
				this.tileIndex = -1;
				this.depositIndex = -1;
				Diagnostics.LogError(string.Format("AvailableTradeRoadInfo could not be found for Extractor '{0}'", this.lastExtractorGuid));
				return false;
			}
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			this.depositIndex = availableTradeRoadInfo.DepositIndex;
			this.tileIndex = availableTradeRoadInfo.TileIndex;
			this.title.Text = TextUtils.Localize("%DiplomaticTradePanelSelectionPanelTitle", GameUtils.GetEmpireName(otherEmpireIndex, EmpireColor.Main, false, false), false);
			this.resourceTitle.Text = Utils.DataUtils.GetTitle(PresentationUIController.ResourcesDefinition[(int)availableTradeRoadInfo.Resource].Name);
			this.baseSetupCostLabel.Text = FormatUtils.FormatMoneyCost(availableTradeRoadInfo.LicenseCost, true, true, true, "");
			this.resourceCompagnon.Bind(availableTradeRoadInfo.Resource);
			this.resourceCompagnon.Refresh();
			GameUtils.FillEmpireGradient(availableTradeRoadInfo.SellerIndex, this.resourceBackground.Gradient, false);
			// Must run before RefreshTotalCost, since it sets selectedTransport, which chooses the
			// cost slot that RefreshTotalCost reads.
			this.RefreshTransportMethod(availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType);
			this.RefreshTotalCost(ref availableTradeRoadInfo);
			// The paging buttons and counter label are hidden on every successful refresh.
			this.nextButton.UITransform.VisibleSelf = false;
			this.previousButton.UITransform.VisibleSelf = false;
			this.countersLabel.enabled = false;
			return true;
		}

		/// <summary>
		/// Child buttons are loaded before base.Load and their handlers attached after it; Unload
		/// detaches them in the same order before base.Unload.
		/// </summary>
		protected override void Load()
		{
			this.nextButton.LoadIfNecessary();
			this.previousButton.LoadIfNecessary();
			this.closeButton.LoadIfNecessary();
			this.buyButton.LoadIfNecessary();
			base.Load();
			this.nextButton.LeftClick += new Action<IUIButton>(this.NextButton_LeftClick);
			this.previousButton.LeftClick += new Action<IUIButton>(this.PreviousButton_LeftClick);
			this.closeButton.LeftClick += new Action<IUIButton>(this.CloseButton_LeftClick);
			this.buyButton.LeftClick += new Action<IUIButton>(this.BuyButton_LeftClick);
		}

		protected override void Unload()
		{
			this.nextButton.LeftClick -= new Action<IUIButton>(this.NextButton_LeftClick);
			this.previousButton.LeftClick -= new Action<IUIButton>(this.PreviousButton_LeftClick);
			this.closeButton.LeftClick -= new Action<IUIButton>(this.CloseButton_LeftClick);
			this.buyButton.LeftClick -= new Action<IUIButton>(this.BuyButton_LeftClick);
			base.Unload();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Clearing the indices and selection keeps a later purchase or tile query from using
			// the previous trade road; resetting to None also lets the next SelectTransportType
			// apply any type.
			this.tileIndex = -1;
			this.depositIndex = -1;
			this.resourceCompagnon.Unbind();
			this.selectedTransport = TradeRoadPathTypes.None;
		}

		/// <summary>
		/// Searches linearly for the first entry whose ExtractorGuid equals lastExtractorGuid, in
		/// the other empire's forwarded roads when the extractor is forwarded, or otherwise in the
		/// current empire's roads.
		/// </summary>
		private bool TryFindInfo(out AvailableTradeRoadInfo result)
		{
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			bool extractorIsForwarded = Snapshots.DiplomaticCursorSnapshot.PresentationData.ExtractorIsForwarded;
			AvailableTradeRoadInfo[] tradeRoads = (extractorIsForwarded ? Snapshots.TradeAvailableSnapshot.PresentationData.AvailableForwardTradeRoadsPerEmpire[otherEmpireIndex].AvailableForwardTradeRoads : Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad);
			// The forwarded list is bounded by its Count field rather than its array length, so
			// entries past Count are ignored.
			int count = (extractorIsForwarded ? Snapshots.TradeAvailableSnapshot.PresentationData.AvailableForwardTradeRoadsPerEmpire[otherEmpireIndex].Count : Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad.Length);
			for (int i = 0; i < count; i++)
			{
				if (tradeRoads[i].ExtractorGuid == this.lastExtractorGuid)
				{
					result = tradeRoads[i];
					return true;
				}
			}
			result = default(AvailableTradeRoadInfo);
			return false;
		}

		/// <summary>
		/// When no path exists selectedTransport is None, so this reads slot 0 of the path array;
		/// when that array is null or has no such slot, an empty cost is shown instead.
		/// </summary>
		private void RefreshTotalCost(ref AvailableTradeRoadInfo availableTradeRoadInfo)
		{
			AvailableTradeRoadPathInfo[] pathInfoPerPathType = availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType;
			string formattedCost = (pathInfoPerPathType != null && (int)this.selectedTransport < pathInfoPerPathType.Length) ? FormatUtils.FormatMoneyCost(pathInfoPerPathType[(int)this.selectedTransport].TotalCost, false, true, false, "") : string.Empty;
			this.setupCostLabel.Text = formattedCost;
			// The shared builder must be empty here; it is cleared right after ToString so the
			// next call starts fresh.
			this.stringBuilder.Append(TextUtils.Localize("%DiplomaticTradePanelSelectionPanelBuyButtonDescription", false));
			// The failure text gets the PathCost parameter filled with the same formatted cost
			// shown in setupCostLabel.
			FailureUtils.GenerateFailures<TradeFailureFlags>(availableTradeRoadInfo.FailureFlags).AppendParam(TradeFailureFlags.PathCost, formattedCost).Translate(this.stringBuilder, true);
			this.buyButton.GetTooltip().Message = this.stringBuilder.ToString();
			this.stringBuilder.Clear();
			// Buying is allowed only when the road has no failure flags at all.
			this.buyButton.UITransform.InteractiveSelf = availableTradeRoadInfo.FailureFlags == TradeFailureFlags.None;
		}

		/// <summary>
		/// Skips slot 0 (None). Each existing item shows or hides itself, and among those with a
		/// path the lowest PathCost wins, with ties keeping the lower type: costs 50, 30 and 30 for
		/// types 1, 2 and 3 select type 2. Returns false and shows the no-path label when none
		/// exists.
		/// </summary>
		private bool RefreshTransportMethod(AvailableTradeRoadPathInfo[] pathInfoPerPathType)
		{
			bool hasPath = false;
			int cheapestPathType = -1;
			FixedPoint cheapestCost = FixedPoint.Zero;
			for (int i = ((pathInfoPerPathType != null) ? pathInfoPerPathType.Length : 0), j = 0; j < i; j++)
			{
				if (j != 0)
				{
					AvailableTradeRoadPathInfo availableTradeRoadPathInfo = pathInfoPerPathType[j];
					// The path info array must not be longer than the item array, which PostLoad
					// sized to MaximumValue.
					DiplomaticTradePanel_TransportModeItem transportModeItem = this.allTransportItemsPerPathType[j];
					if (!(transportModeItem == null) && transportModeItem.Refresh(ref pathInfoPerPathType[j]))
					{
						hasPath = true;
						// A negative cheapestPathType means this is the first path found, so its
						// cost is taken without comparing.
						if (cheapestPathType < 0 || cheapestCost > availableTradeRoadPathInfo.PathCost)
						{
							cheapestCost = availableTradeRoadPathInfo.PathCost;
							cheapestPathType = j;
						}
					}
				}
			}
			this.transportItemsGroup.VisibleSelf = hasPath;
			this.transportNoPathLabel.UITransform.VisibleSelf = !hasPath;
			if (!hasPath)
			{
				return false;
			}
			// Resetting to None forces SelectTransportType to update the toggles even when the
			// cheapest type equals the previous selection.
			this.selectedTransport = TradeRoadPathTypes.None;
			this.SelectTransportType((TradeRoadPathTypes)cheapestPathType);
			return true;
		}

		private void SelectTransportType(TradeRoadPathTypes pathType)
		{
			// Selecting the current type again does nothing, which keeps the toggles from being
			// set repeatedly.
			if (this.selectedTransport != pathType)
			{
				this.selectedTransport = pathType;
				int selectedIndex = (int)pathType;
				for (int i = ((this.allTransportItemsPerPathType != null) ? this.allTransportItemsPerPathType.Length : 0), j = 0; j < i; j++)
				{
					DiplomaticTradePanel_TransportModeItem transportModeItem = this.allTransportItemsPerPathType[j];
					if (transportModeItem != null)
					{
						// Only the toggle whose index equals the selected type is turned on;
						// selecting None turns every toggle off.
						transportModeItem.SetState(selectedIndex == j);
					}
				}
			}
		}

		private void NextButton_LeftClick(IUIButton source)
		{
		}

		private void PreviousButton_LeftClick(IUIButton source)
		{
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			PresentationCursorController.CurrentCursor.Back();
		}

		private void BuyButton_LeftClick(IUIButton source)
		{
			// The tutorial is notified before the order is posted.
			PresentationTutorialController.OnUIComponentInteraction(ref this.buyButton.Stamp);
			if (Snapshots.DiplomaticCursorSnapshot.PresentationData.ExtractorIsForwarded)
			{
				// The forwarded order also names the seller empire. Both orders narrow the indices
				// to short, and depositIndex is -1 unless Refresh found the road.
				SandboxManager.PostOrder(new OrderCreateForwardedTradeRoad
				{
					SellerEmpireIndex = (short)Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
					SourceDepositIndex = (short)this.depositIndex,
					TradeRoadPathType = this.selectedTransport
				});
			}
			else
			{
				SandboxManager.PostOrder(new OrderCreateTradeRoad
				{
					DepositIndex = (short)this.depositIndex,
					TradeRoadPathType = this.selectedTransport
				});
			}
			PresentationCursorController.CurrentCursor.Back();
		}

		/// <summary>
		/// Runs when an item's toggle switches. The lookup is repeated against the current snapshot
		/// to recompute the total cost, and the road visibility changes only if that lookup
		/// succeeds.
		/// </summary>
		private void TransportModeItem_SwitchOn(TradeRoadPathTypes pathType)
		{
			this.SelectTransportType(pathType);
			AvailableTradeRoadInfo availableTradeRoadInfo;
			if (!this.TryFindInfo(out availableTradeRoadInfo))
			{
				Diagnostics.LogError(string.Format("AvailableTradeRoadInfo could not be found for Extractor '{0}'", this.lastExtractorGuid));
				return;
			}
			this.RefreshTotalCost(ref availableTradeRoadInfo);
			PresentationTradeRoadController.ChangeTradeRoadVisibility(pathType);
		}

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel resourceTitle;

		[SerializeField]
		private ResourcePinCompagnon resourceCompagnon;

		[SerializeField]
		private UIAbstractImage resourceBackground;

		[SerializeField]
		private UILabel countersLabel;

		[SerializeField]
		private UILabel baseSetupCostLabel;

		[SerializeField]
		private UITransform transportItemsGroup;

		[SerializeField]
		private DiplomaticTradePanel_TransportModeItem transportItemSample;

		private DiplomaticTradePanel_TransportModeItem[] allTransportItemsPerPathType;

		[SerializeField]
		private UILabel transportNoPathLabel;

		private TradeRoadPathTypes selectedTransport;

		[SerializeField]
		private UILabel setupCostLabel;

		[SerializeField]
		private UIButton nextButton;

		[SerializeField]
		private UIButton previousButton;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UIButton buyButton;

		private SimulationEntityGUID lastExtractorGuid = SimulationEntityGUID.Zero;

		private int tileIndex = -1;

		private int depositIndex = -1;

		private readonly StringBuilder stringBuilder = new StringBuilder();
	}
}
