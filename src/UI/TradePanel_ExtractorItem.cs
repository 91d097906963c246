/*
 * Shows one extractor row in the trade panel. Bind fills the row from an AvailableTradeRoadInfo
 * and sets the buy tooltip, which buttons accept input, and the merchant badge. A parent row then
 * calls either Refresh(), which shows the buy button, or Refresh(TradeRoadInfo), which hides the
 * button and shows the trade road status. ResetTradeRoad marks the row as having no trade road so
 * the parent can tell which case applies. A click on either button is reported to the tutorial
 * controller and centers the camera on the extractor's tile.
 */
using System;
using System.Text;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class TradePanel_ExtractorItem : UIComponent
	{
		/// <summary>
		/// Raised with this row when the buy button is clicked, before the camera is centered.
		/// </summary>
		public event Action<TradePanel_ExtractorItem> OnBuyButtonLeftClick;

		public SimulationEntityGUID ExtratorGuid
		{
			get
			{
				return this.extractorGuid;
			}
		}

		public int AvailableTradeRoadInfoIndex
		{
			get
			{
				return this.availableTradeRoadInfoIndex;
			}
		}

		/// <summary>
		/// Pool allocation index of the trade road shown by Refresh(TradeRoadInfo); it is -1 while
		/// the row has none, as set by ResetTradeRoad and Unbind.
		/// </summary>
		public int TradeRoadIndex
		{
			get
			{
				return this.tradeRoadIndex;
			}
		}

		public int TileIndex
		{
			get
			{
				return this.tileIndex;
			}
		}

		public bool IsForward
		{
			get
			{
				return this.isForward;
			}
		}

		public void Bind(ref AvailableTradeRoadInfo availableTradeRoadInfo, int index)
		{
			this.availableTradeRoadInfoIndex = index;
			this.isForward = availableTradeRoadInfo.IsForward;
			this.extractorGuid = availableTradeRoadInfo.ExtractorGuid;
			this.tileIndex = availableTradeRoadInfo.TileIndex;
			TradeFailureFlags tradeFailureFlags = availableTradeRoadInfo.FailureFlags;
			// A deposit counts as having no plot position only when no real path type has one. If
			// the aggregate flag is clear, the per-path flags are checked. The flag is added when
			// every checked slot has it, or when there are no slots at all.
			if ((tradeFailureFlags & TradeFailureFlags.DepositHasNoPlotPosition) == TradeFailureFlags.None)
			{
				bool hasPlotPosition = false;
				int pathTypeCount = (availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType != null) ? availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType.Length : 0;
				// Slot i is read as the path type with that value. The None and Invalid slots are
				// skipped, and the loop stops at the first slot with a plot position.
				for (int i = 0; !hasPlotPosition && i < pathTypeCount; i++)
				{
					TradeRoadPathTypes tradeRoadPathTypes = (TradeRoadPathTypes)i;
					if (tradeRoadPathTypes != TradeRoadPathTypes.None && tradeRoadPathTypes != TradeRoadPathTypes.Invalid)
					{
						ref AvailableTradeRoadPathInfo pathInfo = ref availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType[i];
						hasPlotPosition |= ((pathInfo.FailureFlags & TradeFailureFlags.DepositHasNoPlotPosition) == TradeFailureFlags.None);
					}
				}
				if (!hasPlotPosition)
				{
					tradeFailureFlags |= TradeFailureFlags.DepositHasNoPlotPosition;
				}
			}
			// The shared builder collects the localized description followed by the translated
			// failures, with the gold cost passed as a parameter.
			TradePanel_ExtractorItem.stringBuilder.Append(TextUtils.Localize("%DiplomaticTradePanelExtractorBuyButtonDescription", false));
			// The cost shown is always taken from path type slot 0; when that array is null or
			// empty, an empty cost is shown instead.
			FailureUtils.GenerateFailures<TradeFailureFlags>(tradeFailureFlags).AppendParam(TradeFailureFlags.Gold, (availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType != null && availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType.Length > 0) ? FormatUtils.FormatMoneyCost(availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType[0].TotalCost, false, false, false, "") : string.Empty).Translate(TradePanel_ExtractorItem.stringBuilder, true);
			this.buyButton.GetTooltip().Message = TradePanel_ExtractorItem.stringBuilder.ToString();
			// Cleared after use because the builder is static and shared by every row.
			TradePanel_ExtractorItem.stringBuilder.Clear();
			// Buying is possible only when no failure flag remains, including the one that may
			// have been added above.
			this.buyButton.UITransform.InteractiveSelf = (tradeFailureFlags == TradeFailureFlags.None);
			// Forward rows cannot be focused: their glass button takes no input and its tooltip
			// uses the disabled text.
			this.glassButton.UITransform.InteractiveSelf = !this.IsForward;
			this.glassButtonTooltip.Message = (this.IsForward ? "%DiplomaticTradePanelExtractorDisabledFocusButtonDescription" : "%DiplomaticTradePanelExtractorFocusButtonDescription");
			this.merchantTooltip.UITransform.VisibleSelf = this.isForward;
			// Only forward rows show the merchant badge. Its tooltip names the seller, the deposit
			// owner and the trade orientation's title, falling back to error text when no mapper
			// exists.
			if (this.isForward)
			{
				UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(GameplayOrientation.Trade);
				this.merchantPicto.Texture = ((enumUIMapper != null) ? enumUIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) : Cyrotor.UI.UITexture.None);
				string sellerName = GameUtils.GetEmpireName(availableTradeRoadInfo.SellerIndex, EmpireColor.Secondary, false, false);
				string depositOwnerName = GameUtils.GetEmpireName(availableTradeRoadInfo.DepositOwnerIndex, EmpireColor.Secondary, false, false);
				string merchantTitle = (enumUIMapper != null) ? TextUtils.Localize(enumUIMapper.Title, false) : TextUtils.ErrorText("Merchant");
				this.merchantTooltip.Message = TextUtils.Localize("%DiplomaticTradePanelExtractorMerchantMacaronDescription", sellerName, depositOwnerName, merchantTitle, false, false, false);
			}
			this.UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Hides the row and clears its indices and extractor guid; the tile index and direction
		/// are left as they were.
		/// </summary>
		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.availableTradeRoadInfoIndex = -1;
			this.tradeRoadIndex = -1;
			this.extractorGuid = SimulationEntityGUID.Zero;
		}

		public void ResetTradeRoad()
		{
			this.tradeRoadIndex = -1;
		}

		/// <summary>
		/// Used for rows with no trade road: the buy button shows again, the status label is
		/// hidden, and the tutorial tags then follow the button's current interactivity.
		/// </summary>
		public void Refresh()
		{
			this.buyButton.UITransform.VisibleSelf = true;
			this.statusLabel.enabled = false;
			this.RefreshTags();
		}

		/// <summary>
		/// Storing the pool index keeps OnRefreshEnd from switching the row back to the buy state.
		/// The buy button is replaced by the status text and color from the mapper for the road's
		/// status.
		/// </summary>
		public void Refresh(ref TradeRoadInfo tradeRoadInfo)
		{
			this.tradeRoadIndex = tradeRoadInfo.PoolAllocationIndex;
			this.buyButton.UITransform.VisibleSelf = false;
			this.statusLabel.enabled = true;
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(tradeRoadInfo.TradeRoadStatus);
			this.statusLabel.Text = enumUIMapper.Title;
			this.statusLabel.Color = enumUIMapper.Color;
			this.RefreshTags();
		}

		public void CenterCameraOnExtractor()
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(this.tileIndex, this.cameraCenterOffset);
		}

		/// <summary>
		/// Child buttons are loaded before the base load, and handlers are attached only
		/// afterwards; Unload detaches them before the base unload.
		/// </summary>
		protected override void Load()
		{
			this.glassButton.LoadIfNecessary();
			this.buyButton.LoadIfNecessary();
			base.Load();
			this.glassButton.LeftClick += this.GlassButton_LeftClick;
			this.buyButton.LeftClick += this.BuyButton_LeftClick;
		}

		protected override void Unload()
		{
			this.glassButton.LeftClick -= this.GlassButton_LeftClick;
			this.buyButton.LeftClick -= this.BuyButton_LeftClick;
			base.Unload();
		}

		private void GlassButton_LeftClick(IUIButton source)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.glassButton.Stamp);
			this.CenterCameraOnExtractor();
		}

		private void BuyButton_LeftClick(IUIButton source)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.buyButton.Stamp);
			Action<TradePanel_ExtractorItem> onBuyButtonLeftClick = this.OnBuyButtonLeftClick;
			if (onBuyButtonLeftClick != null)
			{
				onBuyButtonLeftClick(this);
			}
			this.CenterCameraOnExtractor();
		}

		/// <summary>
		/// Tags are rewritten only once the buy button's stamp is loaded; the available tag marks
		/// the button for the tutorial while it accepts input.
		/// </summary>
		private void RefreshTags()
		{
			if (!this.buyButton.Stamp.IsLoaded)
			{
				return;
			}
			this.buyButton.Stamp.ClearTags();
			if (this.buyButton.UITransform.InteractiveSelf)
			{
				this.buyButton.Stamp.AddTag(TutorialTags.ButtonAvailableTag);
			}
		}

		private static StringBuilder stringBuilder = new StringBuilder();

		[SerializeField]
		private UIButton glassButton;

		[SerializeField]
		private UITooltip glassButtonTooltip;

		[SerializeField]
		private UITooltip merchantTooltip;

		[SerializeField]
		private UIImage merchantPicto;

		[SerializeField]
		private UILabel statusLabel;

		[SerializeField]
		private UIButton buyButton;

		[SerializeField]
		private Vector2 cameraCenterOffset = new Vector2(0.5f, 0.45f);

		private int availableTradeRoadInfoIndex = -1;

		private int tradeRoadIndex = -1;

		private SimulationEntityGUID extractorGuid = SimulationEntityGUID.Zero;

		private int tileIndex = -1;

		private bool isForward;
	}
}
