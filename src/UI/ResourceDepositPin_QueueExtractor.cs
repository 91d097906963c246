/*
 * Posts an order to build or buy out a constructible on a resource deposit tile. Refresh stores
 * the constructible, settlement and tile, enables the button only when there are no failure flags,
 * records the allowed buyout currencies and sets the tooltip. On a click, a tile that already
 * holds a wonder district needs a Yes in a modal before the order goes out; any other tile posts
 * at once. PostOrder prefers an influence buyout, then a money buyout, then a plain enqueue.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Windows;
	using UnityEngine;
	using Cyrotor.Mercury.Terrain;

	public class ResourceDepositPin_QueueExtractor : UIShowable
	{
		private StaticString constructibleName = StaticString.Empty;

		private SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;

		private int tileIndex = -1;

		[SerializeField]
		private UIButton button;

		[SerializeField]
		private UITooltip tooltip;

		private bool isBuyoutMoney;

		private bool isBuyoutInfluence;

		private MessageBoxButton.Data[] conditionFlagsMessageButtons;

		public void Refresh(ResourceType resourceType, ref AvailableConstructionInfo availableConstructionInfo, SimulationEntityGUID settlementGuid, int tileIndex)
		{
			constructibleName = availableConstructionInfo.ConstructibleDefinitionName;
			this.settlementGuid = settlementGuid;
			this.tileIndex = tileIndex;
			// The button is interactive only when the construction reports no failure flags at
			// all.
			button.UITransform.InteractiveSelf = availableConstructionInfo.FailureFlags == ConstructionFailureFlags.None;
			// The two buyout flags are read separately and both may be set. In that case PostOrder
			// uses influence.
			isBuyoutMoney = (availableConstructionInfo.Flag & AvailableConstructionFlag.IsMoneyBuyoutable) != 0;
			isBuyoutInfluence = (availableConstructionInfo.Flag & AvailableConstructionFlag.IsInfluenceBuyoutable) != 0;
			tooltip.Message = ResourceDepositPin.LocalizeTooltip(availableConstructionInfo.ConstructibleDefinitionName, settlementGuid, resourceType, availableConstructionInfo.FailureFlags);
		}

		/// <summary>
		/// Resets the target fields only. The buyout flags and the tooltip keep their last values
		/// until the next Refresh.
		/// </summary>
		public void Clear()
		{
			constructibleName = StaticString.Empty;
			settlementGuid = SimulationEntityGUID.Zero;
			tileIndex = -1;
		}

		protected override void Load()
		{
			button.LoadIfNecessary();
			base.Load();
			button.LeftClick += Button_LeftClick;
		}

		protected override void Unload()
		{
			button.LeftClick -= Button_LeftClick;
			base.Unload();
		}

		private void Button_LeftClick(IUIButton source)
		{
			DistrictPlacementConditionFlags districtPlacementConditionFlags = (DistrictPlacementConditionFlags)0;
			// A negative index means no district stands on the tile, so no condition flag is
			// raised.
			int districtIndexAt = Snapshots.GameSnapshot.PresentationData.GetDistrictIndexAt(tileIndex);
			if (districtIndexAt >= 0 && Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[districtIndexAt].DistrictType == DistrictTypes.Wonder)
			{
				districtPlacementConditionFlags |= DistrictPlacementConditionFlags.WonderAreaAlreadyUsed;
			}
			if (districtPlacementConditionFlags != 0)
			{
				// The button data is built once and reused. Yes calls PostOrder, which reads the
				// fields as they are when Yes is clicked. No has no callback.
				if (conditionFlagsMessageButtons == null)
				{
					conditionFlagsMessageButtons = new MessageBoxButton.Data[2]
					{
						new MessageBoxButton.Data(MessageBox.Choice.No, null, true),
						new MessageBoxButton.Data(MessageBox.Choice.Yes, PostOrder, false)
					};
				}
				MessageModalWindow.ShowMessage(new MessageModalWindow.Message
				{
					Title = "%DistrictPlacementEvaluationConditionFlagsTitle",
					Description = ((IFailureWorker)FailureUtils.GenerateFailures(districtPlacementConditionFlags)).Translate(false),
					Buttons = conditionFlagsMessageButtons
				});
			}
			else
			{
				PostOrder();
			}
		}

		/// <summary>
		/// Always returns true, which fits the callback shape the Yes button stores.
		/// </summary>
		private bool PostOrder()
		{
			if (isBuyoutInfluence)
			{
				SandboxManager.PostOrder(new OrderBuyoutAvailableConstruction(settlementGuid, constructibleName, new WorldPosition(tileIndex), OrderBuyoutAvailableConstruction.CurrencyTypes.Influence));
			}
			else if (isBuyoutMoney)
			{
				SandboxManager.PostOrder(new OrderBuyoutAvailableConstruction(settlementGuid, constructibleName, new WorldPosition(tileIndex), OrderBuyoutAvailableConstruction.CurrencyTypes.Money));
			}
			else
			{
				SandboxManager.PostOrder(new OrderEnqueueConstructible(settlementGuid, constructibleName, new WorldPosition(tileIndex)));
			}
			return true;
		}
	}
}
