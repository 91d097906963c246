/*
 * Displays one construction in progress for a settlement: Bind sets the title, portrait,
 * repeatable marker and cancel button from the definition, and each Refresh then updates turns,
 * the industry gauge, buyout buttons, the science-mode cooldown, the tooltip, interactivity and
 * tags. Refresh works only after Bind with the same definition name. Load must run first, since it
 * loads the child buttons, hooks their clicks and binds both tooltips, and Unload undoes this.
 * Clicks build orders aimed at construction index 0 of the settlement under the settlement cursor
 * and post them through SandboxManager. One order ticket is tracked at a time, and the item stays
 * non-interactive until that ticket completes or is cancelled.
 */
using System;
using Cyrotor;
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
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Also acts as a drag-drop target, though it reacts only to drag updates, by highlighting
    /// itself while hovered.
    /// </summary>
    public class SettlementScreen_CurrentConstructionItem : UIComponent, IDragDropTarget
    {
		[SerializeField]
		private UIButton constructionButton;
		[SerializeField]
		private ConstructibleItemPortrait constructiblePortrait;
		[SerializeField]
		private UITooltip constructionTooltip;
		[SerializeField]
		private UILabel constructionTitle;
		[SerializeField]
		private UILabel remainingTurnsLabel;
		[SerializeField]
		private UITransform repeatableProject;
		[SerializeField]
		private LinearGauge industryGauge;
		[SerializeField]
		private UILabel industryProgressLabel;
		[SerializeField]
		private UIButton cancelButton;
		[SerializeField]
		private StyleAdditionalTagListeners additionalTagsListeners;
		[SerializeField]
		BuyoutConstructibleButton moneyBuyoutButton;
		[SerializeField]
		BuyoutConstructibleButton influenceBuyoutButton;
		[SerializeField]
		BuyoutConstructibleButton populationBuyoutButton;
		[Header("Science Mode")]
		[SerializeField]
		private UITransform scienceModeGroup;
		[SerializeField]
		private CircularGauge scienceModeCircularGauge;
		[SerializeField]
		private UITooltip scienceModeTooltip;

        /// <summary>
        /// Set by Bind and cleared by Unbind; null when unbound or when the lookup in Bind found
        /// nothing, which makes IsBoundTo return false and Refresh log an error.
        /// </summary>
        private ConstructibleDefinition constructibleDefinition;
        /// <summary>
        /// Ticket of the last posted order; while it is non-null the item is kept non-interactive.
        /// It is cancelled before a new order is posted and in Unbind.
        /// </summary>
        private PostOrderTicket orderTicket;
        [NonSerialized]
        private ConstructibleItemTooltipTarget constructionTooltipTarget = new ConstructibleItemTooltipTarget();
        [NonSerialized]
        private AffinityActionTooltipTarget scienceModeTooltipTarget = new AffinityActionTooltipTarget();

		public UITransform ItemUITransform => this.UITransform;

		/// <summary>
		/// Stability prerequisite of the bound definition, translated once in Bind and handed to
		/// every visible buyout button on Refresh; empty when unbound or when the definition is
		/// null.
		/// </summary>
		private string stabilityReqParam = string.Empty;

        #region IDragDropTarget API
        void IDragDropTarget.OnDragDropStarted(ref DragDropWindow.Data data)
		{
		}
		/// <summary>
		/// Rebuilds the extra style tags on every update: it clears them, adds Highlighted only
		/// when this item is the hovered target, then applies them, so the highlight drops once the
		/// pointer leaves.
		/// </summary>
		void IDragDropTarget.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
			SettlementScreen_CurrentConstructionItem hoveredItem = data.HoveredTarget as SettlementScreen_CurrentConstructionItem;
			this.additionalTagsListeners.ClearTags();
			if (hoveredItem == this)
			{
				this.additionalTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false, false);
			}
			this.additionalTagsListeners.ApplyTags(false);
		}
		void IDragDropTarget.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
		}
		void IDragDropTarget.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
		}
		#endregion // IDragDropTarget API
		#region API
		/// <summary>
		/// Compares against the name of the definition resolved in Bind, so an item whose lookup
		/// returned null reports false even for the name it was bound with.
		/// </summary>
		public bool IsBoundTo(in StaticString constructibleDefinitionName)
		{
			var constructibleDefinition = this.constructibleDefinition;
			if (constructibleDefinition == null)
			{
				return false;
			}
			return ((IDataElement<StaticString>)constructibleDefinition).Name == constructibleDefinitionName;
		}
        /// <summary>
        /// Sets only what depends on the definition; progress and buttons wait for Refresh. A
        /// missing UI mapper gives an error title and a white texture, and a null definition hides
        /// both the repeatable marker and the cancel button.
        /// </summary>
        public void Bind(ref ConstructionInfo constructionInfo)
		{
			this.constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(constructionInfo.ConstructibleDefinitionName);
			this.stabilityReqParam = this.constructibleDefinition != null
				? Utils.GameUtils.Settlement.TranslateStabilityPrerequisite(ref this.constructibleDefinition.SettlementStabilityPrerequisite)
				: string.Empty;
			ConstructibleUIMapper constructibleMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(constructionInfo.ConstructibleDefinitionName);
			this.constructionTitle.Text = ((UIMapper)constructibleMapper)?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			this.constructiblePortrait.Refresh(this.constructibleDefinition);
			this.constructiblePortrait.ConstructibleTexture = ((UIMapper)constructibleMapper)?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.White;
			this.repeatableProject.UITransform.VisibleSelf = this.constructibleDefinition is RepeatableDefinition;
			this.cancelButton.UITransform.VisibleSelf = this.constructibleDefinition?.CanBeCanceled ?? false;
        }

        /// <summary>
        /// Cancels any pending order, then drops the definition, the stability text and the content
        /// of both tooltip targets.
        /// </summary>
        public void Unbind()
        {
	        ((SafeOptionalAsyncOperation<PostOrderRequest, PostOrderTicket>)orderTicket)?.Cancel();
			this.constructibleDefinition = null;
			this.stabilityReqParam = string.Empty;
			this.constructionTooltipTarget.Clear();
			this.scienceModeTooltipTarget.Clear();
        }

        public void Refresh(ref ConstructionInfo constructionInfo)
		{
			// Later steps rely on the bound definition, for example its Name in
			// RefreshIndustryProgress, so a missing or mismatched binding logs an error and leaves
			// the display as it was.
			if (this.constructibleDefinition == null || ((IDataElement<StaticString>)this.constructibleDefinition).Name != constructionInfo.ConstructibleDefinitionName)
			{
				Diagnostics.LogError($"Trying to refresh {((Component)this).gameObject.name} without correctly binding it to {constructionInfo.ConstructibleDefinitionName.ToString()} it first !");
				return;
			}
			this.RefreshIndustryProgress(ref constructionInfo);
			this.RefreshBuyoutButtons(ref constructionInfo);
			this.RefreshScienceMode();
			// A frozen construction makes the portrait non-interactive.
			this.constructiblePortrait.UITransform.InteractiveSelf = !constructionInfo.IsFrozen;
			this.constructionTooltipTarget.Refresh(ref constructionInfo);
			// The tooltip is notified once its target is refreshed. Interactivity is computed
			// before the tags because RefreshTags passes the resulting InteractiveSelf to the
			// tutorial tags.
			this.constructionTooltip.OnContentChanged();
			// sent order related stuff
			this.RefreshInteractivity();
			// tags
			this.RefreshTags();
		}

        /// <summary>
        /// Each child button is loaded before base.Load and before its events are hooked. Each
        /// buyout button is bound to its ActionType, which its click handler then receives.
        /// </summary>
        protected override void Load()
		{
			((UIBehaviour)this.constructionButton).LoadIfNecessary();
			((UIBehaviour)this.cancelButton).LoadIfNecessary();
			((UIBehaviour)this.moneyBuyoutButton).LoadIfNecessary();
			((UIBehaviour)this.influenceBuyoutButton).LoadIfNecessary();
			((UIBehaviour)this.populationBuyoutButton).LoadIfNecessary();
			base.Load();
			this.constructionButton.LeftClick += this.ConstructionButtonLeftClick;
			this.cancelButton.LeftClick += this.CancelButton_LeftClick;
			this.moneyBuyoutButton.Bind(ActionType.ForceConstructionMoney);
			this.moneyBuyoutButton.LeftClick += this.MoneyBuyoutButton_LeftClick;
			this.influenceBuyoutButton.Bind(ActionType.ForceConstructionInfluence);
			this.influenceBuyoutButton.LeftClick += this.InfluenceBuyoutButton_LeftClick;
			this.populationBuyoutButton.Bind(ActionType.ForceConstructionPopulation);
			this.populationBuyoutButton.LeftClick += this.PopulationBuyoutButton_LeftClick;
			this.additionalTagsListeners.Reload();
			this.constructionTooltip.Bind(TooltipUtils.Constructible, this.constructionTooltipTarget, this.constructionTooltipTarget);
			this.scienceModeTooltip.Bind(TooltipUtils.TitleAndDescription, this.scienceModeTooltipTarget, this.scienceModeTooltipTarget);
		}

        /// <summary>
        /// Mirrors Load: clicks are unhooked, buyout buttons unbound, tag listeners unloaded and
        /// tooltips released, with base.Unload called last.
        /// </summary>
        protected override void Unload()
        {
            this.constructionButton.LeftClick -= this.ConstructionButtonLeftClick;
            this.cancelButton.LeftClick -= this.CancelButton_LeftClick;
            this.moneyBuyoutButton.Unbind();
			this.moneyBuyoutButton.LeftClick -= this.MoneyBuyoutButton_LeftClick;
			this.influenceBuyoutButton.Unbind();
			this.influenceBuyoutButton.LeftClick -= this.InfluenceBuyoutButton_LeftClick;
			this.populationBuyoutButton.Unbind();
			this.populationBuyoutButton.LeftClick -= this.PopulationBuyoutButton_LeftClick;
			this.additionalTagsListeners.Unload();
			this.constructionTooltip.Unbind(true);
			this.scienceModeTooltip.Unbind(true);
			base.Unload();
		}
		#endregion // API
		#region Refresh
		/// <summary>
		/// Turns and gauge values come from the settlement helper. The progress label instead
		/// prefers empire-wide construction data when the bound definition appears there for this
		/// construction's empire, and otherwise falls back to the settlement's own cost and
		/// invested production.
		/// </summary>
		private void RefreshIndustryProgress(ref ConstructionInfo constructionInfo)
		{
			// settlement related stuff
			Utils.GameUtils.Settlement.GetProgressInformation(
				constructionInfo: ref constructionInfo,
				turns: out int turns,
				currentProgress: out FixedPoint currentProgress,
				nextProgress: out FixedPoint nextProgress
			);
			this.remainingTurnsLabel.Text = Utils.FormatUtils.FormatDuration(turns);
			this.industryGauge.MainValue = (float)currentProgress;
			this.industryGauge.NextValue = (float)nextProgress;
			// When frozen, the gauge shows a lock and drops the next-turn value.
			this.industryGauge.ShowLock = constructionInfo.IsFrozen;
			this.industryGauge.HasNextValue = !constructionInfo.IsFrozen;
			// empirewide construction related stuff
			FixedPoint cost = FixedPoint.Zero;
			FixedPoint investedProduction = FixedPoint.Zero;
			int index = Utils.GameUtils.EmpireWide.IndexOfEmpireWideConstructionInfo(this.constructibleDefinition.Name, constructionInfo.EmpireIndex);
			if (index >= 0)
			{
				// Taken by ref from the presentation snapshot, so the struct is not copied; the
				// invested amount is derived as ProductionInvestedInPercent multiplied by the
				// cost.
				ref EmpireWideConstructionInfo ewci = ref Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[index];
				cost = ewci.Cost;
				investedProduction = ewci.ProductionInvestedInPercent * cost;
			}
			else
			{
				cost = constructionInfo.ProductionCost;
				investedProduction = constructionInfo.ProductionInvested;
			}
			// The label is hidden only once investment exceeds cost: 100 of 100 still shows, while
			// 120 of 100 hides it.
			this.industryProgressLabel.UITransform.VisibleSelf = investedProduction <= cost;
			if (this.industryProgressLabel.UITransform.VisibleSelf)
			{
				string investedText = Utils.FormatUtils.FormatAmount(investedProduction);
				string costText = Utils.FormatUtils.FormatCost(cost);
				this.industryProgressLabel.Text = Utils.TextUtils.Localize("%SettlementScreenIndustryFormat", new string[] { investedText, costText });
			}
		}

        /// <summary>
        /// Each button decides its own visibility from the construction info, and only the visible
        /// ones are refreshed, each receiving the stability prerequisite text.
        /// </summary>
        private void RefreshBuyoutButtons(ref ConstructionInfo constructionInfo)
        { 
			if (this.moneyBuyoutButton.UpdateVisibility(ref constructionInfo))
			{
				this.moneyBuyoutButton.Refresh(ref constructionInfo, this.stabilityReqParam);
			}
			if (this.influenceBuyoutButton.UpdateVisibility(ref constructionInfo))
			{
				this.influenceBuyoutButton.Refresh(ref constructionInfo, this.stabilityReqParam);
			}
			if (this.populationBuyoutButton.UpdateVisibility(ref constructionInfo))
			{
				this.populationBuyoutButton.Refresh(ref constructionInfo, this.stabilityReqParam);
			}
        }

        /// <summary>
        /// Reads the global scientist affinity state rather than the bound construction. The group
        /// hides while the affinity is off; otherwise the tooltip is built from the
        /// DoubleProgressAndProduction mapper with the cooldown duration, or from error text if the
        /// mapper is missing.
        /// </summary>
        private void RefreshScienceMode()
		{
			ref readonly ScientistAffinityInfo scientistAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.ScientistAffinityInfo;
			bool isToggledOn = scientistAffinityInfo.IsToggledOn;
			this.scienceModeGroup.UITransform.VisibleSelf = isToggledOn;
			if (!isToggledOn)
			{
				return;
			}
			var enumMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(AffinityActionType.DoubleProgressAndProduction);
			if (enumMapper != null)
			{
				this.scienceModeTooltipTarget.Title = enumMapper.Title;
				this.scienceModeTooltipTarget.Description = Utils.TextUtils.Localize(enumMapper.Description, Utils.FormatUtils.FormatDuration(scientistAffinityInfo.CooldownDuration, false));
			}
			else
			{
				this.scienceModeTooltipTarget.Title = Utils.TextUtils.ErrorText("Missing UIMapper");
				this.scienceModeTooltipTarget.Description = Utils.TextUtils.ErrorText($"Missing UIMapper for {typeof(AffinityActionType).Name} value '{AffinityActionType.DoubleProgressAndProduction.ToString()}'");
			}
			// The cooldown gauge shows only while some cooldown remains.
			bool isInCooldown = scientistAffinityInfo.RemainingCooldown > 0;
			this.scienceModeCircularGauge.UITransform.VisibleSelf = isInCooldown;
			if (isInCooldown)
			{
				// The gauge fills as the cooldown elapses: remaining 1 of a duration of 4 gives 1
				// - 0.25 = 0.75.
				this.scienceModeCircularGauge.MainValue = 1.0f - (float)scientistAffinityInfo.RemainingCooldown / (float)scientistAffinityInfo.CooldownDuration;
			}
		}

        /// <summary>
        /// Interactive only when no order is pending and the UI is not locked by end turn; called
        /// from Refresh and from the completion and cancel callbacks.
        /// </summary>
        private void RefreshInteractivity()
        {
			this.UITransform.InteractiveSelf = (this.orderTicket == null) && !Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;
        }
		#endregion // Refresh
		#region Stamp
		/// <summary>
		/// Does nothing until the stamp is loaded; otherwise it clears the tags and, only when
		/// bound, lets TutorialHelper set them from the definition and the current interactivity.
		/// </summary>
		private void RefreshTags()
		{
			if (!this.Stamp.IsLoaded)
			{
				return;
			}
			this.Stamp.ClearTags();
			if (this.constructibleDefinition == null)
			{
				return;
			}
			TutorialHelper.SetConstructibleItemTags(this.constructibleDefinition, ref this.Stamp, this.UITransform.InteractiveSelf);
		}
        #endregion // Stamp
        #region Order sending
        /// <summary>
        /// An empire-wide participation definition completes the shared empire-wide construction by
        /// its referenced name; any other definition completes construction index 0 of the cursor
        /// settlement.
        /// </summary>
        private void SendCompleteConstructibleOrder()
        {
	        Order order = null;
	        if (this.constructibleDefinition is EmpireWideConstructionParticipationDefinition ewcpd)
	        {
		        order = new OrderCompleteEmpireWideConstruction
		        {
			        EmpireWideConstructionName = ewcpd.EmpireWideConstructionReference.ElementName,
		        };
	        }
	        else
	        {
		        order = new OrderCompleteConstructionAt
		        {
			        SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
			        ConstructionIndex = 0,
		        };
	        }
	        this.SendAndTrackOrder(order);
        }

        /// <summary>
        /// The previous ticket is cancelled and the item is made non-interactive at once, before
        /// posting. The callbacks each reset the ticket when the order ends.
        /// </summary>
        private void SendAndTrackOrder(Order order)
        {
	        ((SafeOptionalAsyncOperation<PostOrderRequest, PostOrderTicket>)orderTicket)?.Cancel();
	        this.UITransform.InteractiveSelf = false;
	        this.orderTicket = SandboxManager.PostAndTrackOrder(order);
	        this.orderTicket
		        .UponCompletion(new Action(this.OrderTicket_UponCompletion))
		        .UponCancel(new Action(this.OrderTicket_UponCancel))
		        .UponException(new Action<Exception>(this.OrderTicket_UponException));
        }
        #endregion // Order sending
        #region Input events
        /// <summary>
        /// The construction button acts only in GodMode, where it completes the construction
        /// outright.
        /// </summary>
        private void ConstructionButtonLeftClick(IUIButton button)
        {
	        if (GodMode.Enabled)
	        {
		        this.SendCompleteConstructibleOrder();
	        }
        }

        /// <summary>
        /// In GodMode the buyout becomes an instant completion; otherwise a buyout order for index
        /// 0 of the cursor settlement is posted.
        /// </summary>
        private void MoneyBuyoutButton_LeftClick(ActionType buyoutActionType)
        {
	        if (GodMode.Enabled)
	        {
		        this.SendCompleteConstructibleOrder();
		        return;
	        }
	        var order = new OrderBuyoutConstructionAt
	        {
		        SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
		        ConstructionIndex = 0,
	        };
	        this.SendAndTrackOrder(order);
        }

        /// <summary>
        /// Same flow as the money handler, posting the same buyout order type.
        /// </summary>
        private void InfluenceBuyoutButton_LeftClick(ActionType buyoutActionType)
        {
	        if (GodMode.Enabled)
	        {
		        this.SendCompleteConstructibleOrder();
		        return;
	        }
	        var order = new OrderBuyoutConstructionAt
	        {
		        SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
		        ConstructionIndex = 0,
	        };
	        this.SendAndTrackOrder(order);
        }

        /// <summary>
        /// Same flow as the other buyouts, but it posts the population variant of the buyout order.
        /// </summary>
        private void PopulationBuyoutButton_LeftClick(ActionType buyoutActionType)
        {
	        if (GodMode.Enabled)
	        {
		        this.SendCompleteConstructibleOrder();
		        return;
	        }
	        var order = new OrderBuyoutConstructionWithPopulationAt
	        {
		        SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
		        ConstructionIndex = 0,
	        };
	        this.SendAndTrackOrder(order);
        }

        /// <summary>
        /// Removes construction index 0 of the cursor settlement; there is no GodMode branch here.
        /// </summary>
        private void CancelButton_LeftClick(IUIButton button)
        {
	        var order = new OrderRemoveConstructionAt
	        {
		        SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
		        ConstructionIndex = 0,
	        };
	        this.SendAndTrackOrder(order);
        }
        #endregion // Input events
        #region Order ticket management
        /// <summary>
        /// Clearing the ticket lets RefreshInteractivity re-enable the item unless the end-turn
        /// lock still holds.
        /// </summary>
        private void OrderTicket_UponCompletion()
        {
	        this.orderTicket = null;
	        this.RefreshInteractivity();
        }

        private void OrderTicket_UponCancel()
        {
	        this.orderTicket = null;
	        this.RefreshInteractivity();
        }

        /// <summary>
        /// Logs the exception and clears the ticket; interactivity is left to the next Refresh.
        /// </summary>
        private void OrderTicket_UponException(Exception e)
        {
	        Diagnostics.LogException(e);
	        this.orderTicket = null;
        }
		#endregion // Order ticket management
	}
}
