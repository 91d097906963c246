/*
 * Shows a purchase panel for a trade licence on one resource deposit, reparented under whichever
 * holder it is attached to. AttachTo detaches from any previous holder, binds the seller's colour
 * and the resource title, then shows the panel. Clicking buy posts a create-trade-road order and
 * keeps its ticket, which disables the button until completion. On completion a processed order
 * closes the panel, while any other result refreshes it. Once hiding finishes, the ticket and the
 * button tooltip are released.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TradeRoadDepositPanel : UIPanel, Tooltips.IEmpireInfoProvider
	{

		[SerializeField]
		private FuzzyFloatAnimator buyButtonAlphaAnimator = new FuzzyFloatAnimator();

		/// <summary>
		/// Combined set of failure flags exposed for other code to mask with.
		/// </summary>
		public static readonly TradeFailureFlags IgnoredFailureFlags = Helpers.GameUtils.ResourcesUtils.AvailableTradeRoadDiscardCondition | TradeFailureFlags.UnavailableEmpire | TradeFailureFlags.NoRemainingPathType | TradeFailureFlags.EmpireCannotAffordIt | TradeFailureFlags.TradeRoadDisabled | TradeFailureFlags.AlreadyTradingWithSeller;

		/// <summary>
		/// If any of these flags is present, the licence cost label is hidden.
		/// </summary>
		public static readonly TradeFailureFlags DiscardCostFailureFlags = TradeFailureFlags.InvalidSellerData | TradeFailureFlags.LicenseBought | TradeFailureFlags.NoPathsForDiscardedRoute;

		public ITradeRoadPanelHolder TradeRoadPanelHolder { get; private set; }

		/// <summary>
		/// Lets the bound tooltip show the seller empire, looked up by the holder's seller index in
		/// the game snapshot.
		/// </summary>
		EmpireInfo Tooltips.IEmpireInfoProvider.EmpireInfo => Snapshots.GameSnapshot.PresentationData.EmpireInfo[TradeRoadPanelHolder.PresentationInfo.SellerIndex];

		public void AttachTo(ITradeRoadPanelHolder tradeRoadPanelHolder)
		{
			// Detaching instantly first clears the previous holder's State, so only one holder is
			// marked while the panel is attached.
			DetachIfNecessary(instant: true);
			TradeRoadPanelHolder = tradeRoadPanelHolder;
			base.transform.SetParent(tradeRoadPanelHolder.UnityTransform);
			// Moves the panel to the start of the holder's child list.
			base.transform.SetAsFirstSibling();
			Bind();
			Show(false);
		}

		public void DetachIfNecessary(bool instant = false)
		{
			if (TradeRoadPanelHolder != null)
			{
				TradeRoadPanelHolder.State = false;
				TradeRoadPanelHolder = null;
			}
			Hide(instant);
		}

		[SerializeField]
		private SquircleButton closeButton;

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UIAbstractImage empireHeaderBackground;

		[SerializeField]
		private UIImage empireIcon;

		[SerializeField]
		private UIShowable licenceCostDetailsShowable;

		[SerializeField]
		private UILabel licenceCostDetailsLabel;

		[SerializeField]
		private SquircleButton buyButton;

		[SerializeField]
		private UITooltip buyButtonTooltip;

		[SerializeField]
		private UIMaterialModifier buyButtonAlphaModifier;

		[SerializeField]
		private UILabel licenceCostLabel;

		[SerializeField]
		private UILabel licenceValidityLabel;

		[SerializeField]
		private UIMaterialModifier licenceCostLabelAlphaModifier;

		private PostOrderTicket orderTicket;

		private UIMapper buyButtonUIMapper;

		private string buyButtonText;

		private string boughtButtonText;

		/// <summary>
		/// Child controls are loaded before base.Load, and the alpha animator is wired to read and
		/// write the buy button's material alpha.
		/// </summary>
		protected override void Load()
		{
			closeButton.LoadIfNecessary();
			buyButton.LoadIfNecessary();
			buyButtonAlphaModifier.LoadIfNecessary();
			licenceCostLabelAlphaModifier.LoadIfNecessary();
			base.Load();
			closeButton.LeftClick += CloseButton_LeftClick;
			buyButton.LeftClick += BuyButton_LeftClick;
			buyButtonUIMapper = Utils.DataUtils.GetUIMapper("TradeRoadDepositBuyButton");
			buyButtonText = Utils.TextUtils.Localize("%BuyTradeLicenceTitle");
			boughtButtonText = Utils.TextUtils.Localize("%BoughtTradeLicenceTitle");
			buyButtonAlphaAnimator.Load(() => buyButtonAlphaModifier.GetAlpha(), delegate(float x)
			{
				buyButtonAlphaModifier.SetAlpha(x);
			});
		}

		/// <summary>
		/// Undoes Load: stops the animator, drops the localized texts and unsubscribes both click
		/// handlers.
		/// </summary>
		protected override void Unload()
		{
			buyButtonAlphaAnimator.Unload();
			buyButtonText = null;
			boughtButtonText = null;
			closeButton.LeftClick -= CloseButton_LeftClick;
			buyButton.LeftClick -= BuyButton_LeftClick;
			base.Unload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// The animator only advances when ticked here, so fades progress once per panel
			// update.
			buyButtonAlphaAnimator.SpecificUpdate();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// The periodic refresh always animates, while Bind refreshes instantly.
			Refresh(instant: false);
		}

		protected override void OnVisibilityChanged(UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			base.OnVisibilityChanged(oldState, newState);
			if (newState == UIAbstractShowable.VisibilityState.Hidden)
			{
				// Unbinding only when fully hidden keeps the tooltip and ticket alive during the
				// hide animation.
				Unbind();
			}
		}

		private void Bind()
		{
			empireHeaderBackground.Color = Utils.GameUtils.GetEmpireColor(TradeRoadPanelHolder.PresentationInfo.SellerIndex);
			titleLabel.Text = Utils.DataUtils.GetTitle(Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.ResourcesDefinition[(int)TradeRoadPanelHolder.PresentationInfo.Resource].Name);
			Refresh(instant: true);
		}

		private void Unbind()
		{
			orderTicket = null;
			buyButtonTooltip.Unbind(destroy: false);
		}

		/// <summary>
		/// With LicenseBought set, both labels are hidden. Otherwise the cost shows only when no
		/// DiscardCostFailureFlags bit is set, taken from the first path-type entry. For example,
		/// flags holding only EmpireCannotAffordIt still show the cost, but Refresh leaves the
		/// button non-interactive.
		/// </summary>
		private void RefreshLicenceLabel(bool instant)
		{
			TradeFailureFlags failureFlags = TradeRoadPanelHolder.PresentationInfo.FailureFlags;
			if ((failureFlags & TradeFailureFlags.LicenseBought) == TradeFailureFlags.LicenseBought)
			{
				Snapshots.TradeSnapshot.PresentationData.FindTradeRoadInfo(TradeRoadPanelHolder.PresentationInfo);
				licenceCostLabel.enabled = false;
				licenceValidityLabel.enabled = false;
			}
			else if ((failureFlags & DiscardCostFailureFlags) == TradeFailureFlags.None)
			{
				licenceCostLabel.enabled = true;
				licenceValidityLabel.enabled = false;
				licenceCostLabel.Text = Utils.TextUtils.Localize("%TradeLicenceCostTitle", TradeRoadPanelHolder.PresentationInfo.AvailableTradeRoadPathInfoPerPathType[0].TotalCost.Format());
			}
			else
			{
				licenceCostLabel.enabled = false;
				licenceValidityLabel.enabled = false;
			}
		}

		private void Refresh(bool instant)
		{
			bool isLicenseBought = (TradeRoadPanelHolder.PresentationInfo.FailureFlags & TradeFailureFlags.LicenseBought) == TradeFailureFlags.LicenseBought;
			bool isOrderPending = orderTicket != null;
			licenceCostDetailsShowable.Show(false);
			licenceCostDetailsShowable.Hide(true);
			RefreshLicenceLabel(instant);
			// When the text changes, the button is faded to zero at once, relabelled, then faded
			// back in, so the swap is not seen mid-fade.
			string buttonText = (isLicenseBought ? boughtButtonText : buyButtonText);
			if (buttonText != buyButton.Text)
			{
				buyButtonAlphaAnimator.AnimateTo(0f, true);
				buyButton.Text = buttonText;
				buyButtonAlphaAnimator.AnimateTo(1f, instant);
			}
			// The shared tag accumulator is cleared before use, so tags from other callers do not
			// leak into this button's style.
			Utils.DataUtils.AdditionalTagAcc.Clear();
			if (isLicenseBought)
			{
				Utils.DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Bought);
			}
			buyButton.StyleController.SetAdditionalTags(ref Utils.DataUtils.AdditionalTagAcc, instant);
			// Any failure flag at all, including ones the cost label tolerates, disables buying,
			// as does a pending order.
			buyButton.UITransform.InteractiveSelf = !isOrderPending && TradeRoadPanelHolder.PresentationInfo.FailureFlags == TradeFailureFlags.None;
			buyButton.Text = (isLicenseBought ? boughtButtonText : buyButtonText);
			buyButtonTooltip.Bind(TooltipUtils.ActionControls, new UIMapperWrapper(buyButtonUIMapper, FailureUtils.GenerateFailures(TradeRoadPanelHolder.PresentationInfo.FailureFlags).Translate()), this);
		}

		/// <summary>
		/// A null ticket is treated like success and closes the panel. A non-processed result
		/// refreshes instead, re-enabling the button once the ticket is cleared just after.
		/// </summary>
		private void OnOrderCompletion()
		{
			if (orderTicket == null || orderTicket.Result == PostOrderResponse.Processed)
			{
				DetachIfNecessary();
			}
			else
			{
				RefreshNow();
			}
			orderTicket = null;
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			DetachIfNecessary();
		}

		/// <summary>
		/// Forwarded deposits post an order naming the seller empire and source deposit, while
		/// others post a plain order for the deposit. Both request the PingPong path type and share
		/// one completion handler.
		/// </summary>
		private void BuyButton_LeftClick(IUIButton source)
		{
			if (TradeRoadPanelHolder.PresentationInfo.IsForward)
			{
				OrderCreateForwardedTradeRoad order = new OrderCreateForwardedTradeRoad
				{
					SellerEmpireIndex = (short)TradeRoadPanelHolder.PresentationInfo.SellerIndex,
					SourceDepositIndex = TradeRoadPanelHolder.PresentationInfo.DepositIndex,
					TradeRoadPathType = TradeRoadPathTypes.PingPong
				};
				orderTicket = SandboxManager.PostAndTrackOrder(order);
				orderTicket.UponCompletion(delegate
				{
					OnOrderCompletion();
				});
			}
			else
			{
				OrderCreateTradeRoad createOrder = new OrderCreateTradeRoad
				{
					DepositIndex = (short)TradeRoadPanelHolder.PresentationInfo.DepositIndex,
					TradeRoadPathType = TradeRoadPathTypes.PingPong
				};
				orderTicket = SandboxManager.PostAndTrackOrder(createOrder);
				orderTicket.UponCompletion(delegate
				{
					OnOrderCompletion();
				});
			}
		}

	}
}
