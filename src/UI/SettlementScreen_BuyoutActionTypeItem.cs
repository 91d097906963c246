/*
 * A toggle item for one buyout action type on the settlement screen. Bind builds the tooltip title
 * and description from the action type's UI mapper, and the picto from the mapper of the resource
 * that the action buys, with error text or default values when a mapper is missing.
 * UpdateVisibility decides whether the item shows from the settlement status, the scenario and the
 * unlock state. RefreshInteractivityAndFailures puts failure messages into the same tooltip target
 * and sets interactivity. Load subscribes to the toggle and Unload unsubscribes, and each toggle
 * switch is raised again as Switch with the bound action type.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using static Cyrotor.Mercury.UI.Helpers.DataUtils;
using static Cyrotor.Mercury.UI.Helpers.TooltipUtils;
using static Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
	public class SettlementScreen_BuyoutActionTypeItem : UIComponent
	{
		/// <summary>
		/// One tooltip target is reused across binds: Bind fills the title and description,
		/// RefreshInteractivityAndFailures fills the failures, and Unbind clears it.
		/// </summary>
		[NonSerialized]
		private TitleAndDescription tooltipTarget = new TitleAndDescription();

		[NonSerialized]
		private ActionType buyoutActionType = ActionType.Undefined;

		[UnityEngine.SerializeField]
		private UIImage picto;

		[UnityEngine.SerializeField]
		private UIToggle toggle;

		[UnityEngine.SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// Raised for every toggle switch, carrying the bound action type whatever the new toggle
		/// state is.
		/// </summary>
		public event Action<ActionType> Switch;

		public ActionType BuyoutActionType
		{
			get
			{
				return buyoutActionType;
			}
		}

		public void Bind(ActionType buyoutActionType)
		{
			this.buyoutActionType = buyoutActionType;
			UIMapper actionTypeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(buyoutActionType);
			// The picto comes from the resource type, not the action type, and an action type with
			// no resource mapping gets the default UIResourceType.
			UIResourceType resourceType = GetResourceTypeFromBuyoutActionType(buyoutActionType);
			UIMapper resourceTypeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(resourceType);
			picto.Texture = resourceTypeMapper?.GetImage(ImageSize.Picto) ?? UITexture.None;
			picto.Color = resourceTypeMapper?.Color ?? UnityEngine.Color.white;
			tooltipTarget.Title = actionTypeMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			tooltipTarget.Description = actionTypeMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for " + typeof(ActionType).Name + " value '" + buyoutActionType.ToString() + "'.");
			tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
		}

		public void Unbind()
		{
			buyoutActionType = ActionType.Undefined;
			tooltipTarget.Clear();
			tooltip.Unbind();
		}

		public bool UpdateVisibility(SettlementCursorSnapshot.Data settlementData, ref BuyoutActionInfo buyoutActionInfo)
		{
			// Influence buyout with modified cost is never shown in a city, and this check runs
			// before the scenario and unlock checks.
			if (settlementData.SettlementStatus == SettlementStatuses.City && buyoutActionType == ActionType.BuyoutInfluenceWithModifiedCost)
			{
				UITransform.VisibleSelf = false;
				return false;
			}
			ref ActionUnlockInfo actionUnlockInfo = ref buyoutActionInfo.ActionUnlockInfo;
			bool isVisible = ScenarioUtils.IsActionEnabled(buyoutActionType);
			// An action disabled by the scenario stays hidden whatever its unlock state; an
			// enabled action that still needs unlocking shows only if ShouldShowLockedAction
			// allows a locked display.
			if (isVisible && actionUnlockInfo.NeedToBeUnlocked)
			{
				isVisible = UnlockUtils.Actions.ShouldShowLockedAction(ref actionUnlockInfo);
			}
			UITransform.VisibleSelf = isVisible;
			return isVisible;
		}

		public void RefreshInteractivityAndFailures(ref BuyoutActionInfo buyoutActionInfo)
		{
			IFailureWorker<FailureFlags> failureWorker = FailureUtils.GenerateFailures(buyoutActionInfo.FailureFlags);
			// ActionNotUnlocked is the only failure that gets an extra parameter, the localized
			// unlock requirement.
			if ((buyoutActionInfo.FailureFlags & FailureFlags.ActionNotUnlocked) != 0L)
			{
				failureWorker.AppendParam(FailureFlags.ActionNotUnlocked, UnlockUtils.Actions.Localize(ref buyoutActionInfo.ActionUnlockInfo));
			}
			tooltipTarget.Failures = failureWorker.Translate();
			// The target object is changed in place, so the tooltip is told its content changed.
			tooltip.OnContentChanged();
			UITransform.InteractiveSelf = buyoutActionInfo.IsValid;
		}

		public void SetState(bool value)
		{
			toggle.State = value;
		}

		protected override void Load()
		{
			// The toggle is loaded before the base load and before its Switch event is subscribed.
			toggle.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}

		private UIResourceType GetResourceTypeFromBuyoutActionType(ActionType buyoutActionType)
		{
			if (buyoutActionType == ActionType.BuyoutGold)
			{
				return UIResourceType.Gold;
			}
			if (buyoutActionType == ActionType.BuyoutInfluenceWithModifiedCost)
			{
				return UIResourceType.Influence;
			}
			if (buyoutActionType == ActionType.BuyoutScience)
			{
				return UIResourceType.Science;
			}
			// Any other action type maps to the enum's default value.
			return default(UIResourceType);
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// The toggle's new state is not passed on, only the bound action type.
			this.Switch?.Invoke(buyoutActionType);
		}
	}
}
