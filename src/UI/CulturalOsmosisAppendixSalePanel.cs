/*
 * Shows one cultural osmosis event and lets the player answer it with a discard button and a
 * purchase button. Bind stores the event info and marks the panel dirty, so Refresh picks a layout
 * from the event type. A scientific osmosis event shows a science boost and only the discard
 * button. Technology-for-sale and civics-shakedown events first need a sale-item request:
 * OnPreShow starts it, IsReadyForShowing waits for it to succeed, and its completion handler binds
 * the matching technology or civic sub-item and sets the artwork. Clicks post discard or purchase
 * orders keyed by the bound event's pool allocation index, which Unbind sets to -1 so that later
 * clicks are refused.
 */
using System;
using System.Text;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Charts;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UILabel = Cyrotor.UI.Renderers.UILabel;

namespace Cyrotor.Mercury.UI
{
	public class CulturalOsmosisAppendixSalePanel : UIPanel
	{
		/// <summary>
		/// Stores the event info and calls Dirtyfy, so the next Refresh rebuilds the labels and
		/// buttons for this event.
		/// </summary>
		public void Bind(ref CulturalOsmosisEventInfo osmosisEventInfo)
		{
			this.culturalOsmosisEventInfo = osmosisEventInfo;
			base.Dirtyfy();
		}

		/// <summary>
		/// Only marks the stored event as unbound. Refresh then returns early, and both click
		/// handlers log and return instead of posting an order. The sub-items are unbound
		/// separately in OnEndHide.
		/// </summary>
		public void Unbind()
		{
			this.culturalOsmosisEventInfo.PoolAllocationIndex = -1;
		}

		protected override void Load()
		{
			// The buttons and items are loaded first, so the click subscriptions and Unbind calls
			// below act on loaded components.
			this.discardButton.LoadIfNecessary();
			this.purchaseButton.LoadIfNecessary();
			this.technologyItem.LoadIfNecessary();
			this.civicItem.LoadIfNecessary();
			base.Load();
			this.discardButton.LeftClick += this.DiscardButton_LeftClick;
			this.purchaseButton.LeftClick += this.PurchaseButton_LeftClick;
			// Both sub-items start unbound. The completion handler later binds only the one that
			// matches the request's event type.
			this.technologyItem.Unbind();
			this.civicItem.Unbind();
			// One operation is created per Load and reused on every show. Its results are consumed
			// in BaseAsyncOperation_UponCompletion.
			this.saleItemAsyncOperation = new CulturalOsmosisSaleItemAsyncOperation(delegate(RequestAsyncOperation asyncOperation)
			{
			});
			this.saleItemAsyncOperation.UponCompletion(new Action<RequestAsyncOperation>(this.BaseAsyncOperation_UponCompletion));
		}

		protected override void Unload()
		{
			// Load creates a new operation, so this reference is only dropped here.
			this.saleItemAsyncOperation = null;
			this.discardButton.LeftClick -= this.DiscardButton_LeftClick;
			this.purchaseButton.LeftClick -= this.PurchaseButton_LeftClick;
			base.Unload();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();
			CulturalOsmosisEventInfo.Type eventType = this.culturalOsmosisEventInfo.EventType;
			// Only the two sale types need the sale-item request. A scientific osmosis event shows
			// without waiting.
			if (eventType == CulturalOsmosisEventInfo.Type.TechnologyForSale || eventType == CulturalOsmosisEventInfo.Type.CivicsShakedown)
			{
				this.saleItemAsyncOperation.Start(ref this.culturalOsmosisEventInfo);
			}
		}

		protected override bool IsReadyForShowing()
		{
			CulturalOsmosisEventInfo.Type eventType = this.culturalOsmosisEventInfo.EventType;
			// Returns true at once for any other event type. For a sale type the panel waits until
			// the request reports Success, so a request that never succeeds keeps the panel from
			// showing.
			return (eventType != CulturalOsmosisEventInfo.Type.TechnologyForSale && eventType != CulturalOsmosisEventInfo.Type.CivicsShakedown) || this.saleItemAsyncOperation.Status == AsyncStatus.Success;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The tutorial enabled tag is added only while the panel is shown and only if the
			// stamp is loaded. OnBeginHide removes it under the same check.
			if (this.discardButton.Stamp.IsLoaded)
			{
				this.discardButton.Stamp.AddTag(TutorialTags.EnabledTag);
			}
			if (this.purchaseButton.Stamp.IsLoaded)
			{
				this.purchaseButton.Stamp.AddTag(TutorialTags.EnabledTag);
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// A request still in progress when hiding starts is cancelled. OnPreShow starts it
			// again on the next show.
			if (this.saleItemAsyncOperation.Status == AsyncStatus.InProgress)
			{
				this.saleItemAsyncOperation.Cancel();
			}
			if (this.discardButton.Stamp.IsLoaded)
			{
				this.discardButton.Stamp.RemoveTag(TutorialTags.EnabledTag);
			}
			if (this.purchaseButton.Stamp.IsLoaded)
			{
				this.purchaseButton.Stamp.RemoveTag(TutorialTags.EnabledTag);
			}
		}

		protected override void OnEndHide(bool instant)
		{
			// The items are unbound only after the hide ends, so they keep their content while the
			// panel is hiding.
			this.technologyItem.Unbind();
			this.civicItem.Unbind();
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
			// A negative index means no event is bound (Unbind sets -1), so nothing is refreshed.
			if (this.culturalOsmosisEventInfo.PoolAllocationIndex < 0)
			{
				return;
			}
			CulturalOsmosisEventInfo.Type eventType = this.culturalOsmosisEventInfo.EventType;
			// The science boost group is shown only for scientific osmosis. The sale types show
			// their sub-items instead.
			this.scienceBoostGroup.VisibleSelf = (eventType == CulturalOsmosisEventInfo.Type.ScientificOsmosis);
			switch (eventType)
			{
			case CulturalOsmosisEventInfo.Type.ScientificOsmosis:
				this.RefreshScienceBoostGroup();
				this.RefreshButtons_ScientificOsmosis();
				return;
			case CulturalOsmosisEventInfo.Type.TechnologyForSale:
				this.RefreshButtons_TechnologyForSale();
				return;
			case CulturalOsmosisEventInfo.Type.CivicsShakedown:
				this.RefreshButtons_CivicsShakedown();
				return;
			// For any other type the buttons keep whatever text and state they already had.
			default:
				return;
			}
		}

		private void RefreshButtons_TechnologyForSale()
		{
			string empireName = Utils.GameUtils.GetEmpireName(this.culturalOsmosisEventInfo.ProposingEmpireIndex, EmpireColor.Color2, false, false);
			string moneyCost = this.culturalOsmosisEventInfo.PurchaseMoneyCost.Format(0, false, false);
			this.purchaseButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisPurchaseTechnologyButtonTitle", moneyCost, false);
			this.purchaseTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisPurchaseTechnologyButtonDescription", moneyCost, empireName, true, false);
			string scienceBoost = this.culturalOsmosisEventInfo.DiscardScienceBoost.Format(0, false, false);
			this.discardButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisDiscardTechnologyButtonTitle", scienceBoost, false);
			this.discardTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisDiscardTechnologyButtonDescription", scienceBoost, true);
			// Zero failure flags means the purchase is allowed. Otherwise the tooltip becomes the
			// localized description followed by the translated failure reasons, with the money
			// cost supplied for the money-amount reason, and the button stays visible but not
			// interactive.
			bool canPurchase = this.culturalOsmosisEventInfo.PurchaseFailureFlags == (FailureFlags)0L;
			if (!canPurchase)
			{
				Utils.GameUtils.StringBuilder.Clear();
				Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize(this.purchaseTooltip.Message, false));
				IFailureWorker failureWorker = FailureUtils.GenerateFailures<FailureFlags>(this.culturalOsmosisEventInfo.PurchaseFailureFlags).AppendParam(FailureFlags.MoneyAmount, moneyCost);
				failureWorker.Translate(Utils.GameUtils.StringBuilder, true);
				this.purchaseTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
			}
			this.purchaseButton.UITransform.InteractiveSelf = canPurchase;
			this.purchaseButton.UITransform.VisibleSelf = true;
		}

		private void RefreshButtons_CivicsShakedown()
		{
			string empireName = Utils.GameUtils.GetEmpireName(this.culturalOsmosisEventInfo.ProposingEmpireIndex, EmpireColor.Color2, false, false);
			// Reads the request filled by the async operation, so this relies on IsReadyForShowing
			// having waited for Success.
			RequestCulturalOsmosisSaleItem culturalOsmosisSaleItemRequest = this.saleItemAsyncOperation.CulturalOsmosisSaleItemRequest;
			CivicDefinition civicsDefinition = Utils.GameUtils.Society.GetCivicsDefinition(culturalOsmosisSaleItemRequest.CivicInfo.CivicDefinitionName);
			string civicTitle = Utils.DataUtils.GetLocalizedTitle(civicsDefinition.Name);
			bool hasCurrentChoice = false;
			string currentChoiceTitle = null;
			bool hasForcedChoice = false;
			string forcedChoiceTitle = null;
			// A negative index means no choice. The three branches below pick the wording: with no
			// current choice the forced one is added; with a current choice but none forced the
			// current one is removed; with both, current is replaced by forced. For example,
			// current 2 and forced -1 gives the Remove text with the title of choice 2.
			int currentChoiceIndex = culturalOsmosisSaleItemRequest.CivicInfo.CurrentChoiceIndex;
			if (currentChoiceIndex >= 0)
			{
				hasCurrentChoice = true;
				currentChoiceTitle = Utils.DataUtils.GetLocalizedTitle(civicsDefinition.Choices[currentChoiceIndex].Name);
			}
			if (culturalOsmosisSaleItemRequest.CivicInfo.ForcedChoiceIndex >= 0)
			{
				hasForcedChoice = true;
				// The title is read from the event's CivicChoiceName. ForcedChoiceIndex only
				// signals that a forced choice exists.
				forcedChoiceTitle = Utils.DataUtils.GetLocalizedTitle(this.culturalOsmosisEventInfo.CivicChoiceName);
			}
			if (!hasCurrentChoice)
			{
				this.purchaseButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisChangeCivicsButtonAddTitle", false);
				this.purchaseTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisChangeCivicsButtonAddDescription", empireName, civicTitle, forcedChoiceTitle, false, true, true);
			}
			else if (!hasForcedChoice)
			{
				this.purchaseButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisChangeCivicsButtonRemoveTitle", false);
				this.purchaseTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisChangeCivicsButtonRemoveDescription", empireName, civicTitle, currentChoiceTitle, false, true, true);
			}
			else
			{
				this.purchaseButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisChangeCivicsButtonReplaceTitle", false);
				this.purchaseTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisChangeCivicsButtonReplaceDescription", empireName, civicTitle, currentChoiceTitle, forcedChoiceTitle, false, true, true, true);
			}
			// A shakedown purchase is always interactive, unlike a technology sale, which depends
			// on the failure flags.
			this.purchaseButton.UITransform.InteractiveSelf = true;
			this.purchaseButton.UITransform.VisibleSelf = true;
			this.discardButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisDefyCivicsShakedownButtonTitle", false);
			// The defy tooltip lists the shakedown's effects followed by its cost modifiers,
			// written into the panel's own builder.
			this.stringBuilder.Clear();
			culturalOsmosisSaleItemRequest.CivicInfo.ShakedownEffectOutput.BuildEffectsString(this.stringBuilder);
			culturalOsmosisSaleItemRequest.CivicInfo.ShakedownCostModifierOutput.BuildCostModifiersString(this.stringBuilder);
			this.discardTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisDefyCivicsShakedownButtonDescription", this.stringBuilder.ToString(), false);
			this.discardButton.UITransform.VisibleSelf = true;
		}

		private void RefreshScienceBoostGroup()
		{
			// Artwork comes from the mapper for the event type. With no mapper the texture is set
			// to None.
			EnumUIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.culturalOsmosisEventInfo.EventType);
			this.artworkImage.Texture = ((enumUIMapper != null) ? enumUIMapper.GetImage(DataUtils.ImageSize.TechnologyScreenItemBackground) : UITexture.None);
			string scienceBoost = Utils.FormatUtils.FormatAmount(this.culturalOsmosisEventInfo.DiscardScienceBoost, false, Rounding.Zero, false, 0, false);
			this.scienceBoostGain.Text = Utils.TextUtils.Localize("%SimulationEventEffect_AddResearchFormat", scienceBoost, false);
		}

		private void RefreshButtons_ScientificOsmosis()
		{
			this.culturalOsmosisEventInfo.DiscardScienceBoost.Format(0, false, false);
			// There is nothing to buy, so the discard button acts as an acknowledge button and the
			// purchase button is hidden.
			this.discardButton.Text = Utils.TextUtils.Localize("%CulturalOsmosisAcknowledgeButtonTitle", false);
			this.discardTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisAcknowledgeButtonDescription", false);
			this.discardButton.UITransform.VisibleSelf = true;
			this.purchaseButton.UITransform.VisibleSelf = false;
		}

		private void BaseAsyncOperation_UponCompletion(RequestAsyncOperation asyncOperation)
		{
			// Binds the result to the sub-item for the request's type, then sets the artwork from
			// that item's UI mapper. If the mapper is missing, an error is logged and the earlier
			// artwork stays, but the sub-item remains bound.
			RequestCulturalOsmosisSaleItem culturalOsmosisSaleItemRequest = this.saleItemAsyncOperation.CulturalOsmosisSaleItemRequest;
			CulturalOsmosisEventInfo.Type eventType = culturalOsmosisSaleItemRequest.EventType;
			if (eventType == CulturalOsmosisEventInfo.Type.TechnologyForSale)
			{
				this.technologyItem.Bind(ref culturalOsmosisSaleItemRequest.TechnologyInfo);
				TechnologyUIMapper technologyUIMapper;
				if (!Utils.DataUtils.TryGetUIMapper<TechnologyUIMapper>(culturalOsmosisSaleItemRequest.TechnologyInfo.TechnologyDefinitionName, out technologyUIMapper))
				{
					Diagnostics.LogError("TechnologyUIMapper '{0}' does not exist.", new object[]
					{
						culturalOsmosisSaleItemRequest.TechnologyInfo.TechnologyDefinitionName
					});
					return;
				}
				this.artworkImage.Texture = technologyUIMapper.GetImage(DataUtils.ImageSize.TechnologyScreenItemBackground);
				return;
			}
			else
			{
				if (eventType != CulturalOsmosisEventInfo.Type.CivicsShakedown)
				{
					// The request type is neither sale type, so the stored event's type is logged
					// and nothing is bound.
					Diagnostics.LogError("EventType '{0}' is invalid", new object[]
					{
						this.culturalOsmosisEventInfo.EventType
					});
					return;
				}
				this.civicItem.Bind(ref culturalOsmosisSaleItemRequest.CivicInfo);
				CivicsUIMapper civicsUIMapper;
				if (!Utils.DataUtils.TryGetUIMapper<CivicsUIMapper>(culturalOsmosisSaleItemRequest.CivicInfo.CivicDefinitionName, out civicsUIMapper))
				{
					Diagnostics.LogError("CivicsUIMapper '{0}' does not exist.", new object[]
					{
						culturalOsmosisSaleItemRequest.CivicInfo.CivicDefinitionName
					});
					return;
				}
				this.artworkImage.Texture = civicsUIMapper.GetImage(DataUtils.ImageSize.CivicsArtwork);
				return;
			}
		}

		private void DiscardButton_LeftClick(IUIButton source)
		{
			// Clicks on an unbound panel are logged with the panel visibility and dropped, so no
			// order is posted with index -1.
			if (this.culturalOsmosisEventInfo.PoolAllocationIndex < 0)
			{
				Diagnostics.LogError(string.Format("[HGQC-7567] Discarding the event while the SalePanel is unbound (Panel Visibility = {0})", base.Visibility));
				return;
			}
			OrderDiscardCulturalOsmosisEvent order = new OrderDiscardCulturalOsmosisEvent
			{
				CulturalOsmosisEventIndex = this.culturalOsmosisEventInfo.PoolAllocationIndex
			};
			// The order names the event only by its pool index. The tutorial controller is then
			// told which button was pressed.
			SandboxManager.PostOrder(order);
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.discardButton.Stamp);
		}

		private void PurchaseButton_LeftClick(IUIButton source)
		{
			if (this.culturalOsmosisEventInfo.PoolAllocationIndex < 0)
			{
				Diagnostics.LogError(string.Format("[HGQC-7567] Purchasing the event while the SalePanel is unbound (Panel Visibility = {0})", base.Visibility));
				return;
			}
			OrderPurchaseCulturalOsmosisEvent order = new OrderPurchaseCulturalOsmosisEvent
			{
				CulturalOsmosisEventIndex = this.culturalOsmosisEventInfo.PoolAllocationIndex
			};
			SandboxManager.PostOrder(order);
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.purchaseButton.Stamp);
		}

		[SerializeField]
		private UIAbstractImage artworkImage;

		[SerializeField]
		private CulturalOsmosisAppendixSalePanel_TechnologyItem technologyItem;

		[SerializeField]
		private CulturalOsmosisAppendixSalePanel_CivicItem civicItem;

		[SerializeField]
		private SquircleButton discardButton;

		[SerializeField]
		private UITooltip discardTooltip;

		[SerializeField]
		private SquircleButton purchaseButton;

		[SerializeField]
		private UITooltip purchaseTooltip;

		/// <summary>
		/// Visible only for scientific osmosis events.
		/// </summary>
		[Header("Science Boost")]
		[SerializeField]
		private UITransform scienceBoostGroup;

		[SerializeField]
		private UILabel scienceBoostTitle;

		[SerializeField]
		private UILabel scienceBoostDescription;

		[SerializeField]
		private UILabel scienceBoostGain;

		/// <summary>
		/// Holds the bound event. A PoolAllocationIndex below zero means no event is bound.
		/// </summary>
		private CulturalOsmosisEventInfo culturalOsmosisEventInfo;

		/// <summary>
		/// Created in Load and cleared in Unload. Fetches the item offered by technology-for-sale
		/// and civics-shakedown events.
		/// </summary>
		private CulturalOsmosisSaleItemAsyncOperation saleItemAsyncOperation;

		/// <summary>
		/// Reused by the shakedown refresh so that each refresh builds into the same builder.
		/// </summary>
		private StringBuilder stringBuilder = new StringBuilder();
	}
}
