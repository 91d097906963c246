/*
 * Represents a resource deposit as a clickable map item that queues an extractor or buys one out.
 * Bind stores the deposit's tile and resource, the available construction's definition name, the
 * settlement GUID and whether that construction can be bought with influence or money. Refresh
 * enables the button only when there are no construction failures and rebuilds the tooltip through
 * ResourceDepositPin.LocalizeTooltip. A left click posts an order built from the stored values.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI {
	public class ResourceDepositGeolocItem : PinGeolocItem<ResourceDepositInfo> {
		#region Fields
		[UnityEngine.SerializeField]
		private ResourcePinCompagnon resourceCompagnon = null;
		[UnityEngine.SerializeField]
		private UIButton button = null;
		[UnityEngine.SerializeField]
		private UITooltip tooltip = null;

		private ResourceType resource = ResourceType.None;
		private int tileIndex = -1;
		private Cyrotor.StaticString constructibleName = Cyrotor.StaticString.Empty;
		private SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;
		
		private bool isBuyoutMoney = false;
		private bool isBuyoutInfluence = false;
		#endregion
		#region Properties
		public ResourceType Resource { get { return resource; } }
		#endregion
		#region Methods
		/// <summary>
		/// Identity is the tile index alone, so a deposit on the same tile counts as bound even if
		/// its other fields changed.
		/// </summary>
		public override bool IsBoundTo(ref ResourceDepositInfo presentationInfo) {
			return tileIndex == presentationInfo.TileIndex;
		}

		public void Bind(ref ResourceDepositInfo depositInfo, ref AvailableConstructionInfo availableConstructionInfo, SimulationEntityGUID settlementGuid) {
			BindWorldPosition(depositInfo.TileIndex);
			resource = depositInfo.Resource;
			tileIndex = depositInfo.TileIndex;
			constructibleName = availableConstructionInfo.ConstructibleDefinitionName;
			this.settlementGuid = settlementGuid;
			// Both flags can be set at once, and the click handler then prefers influence.
			isBuyoutMoney = (availableConstructionInfo.Flag & UIAvailableConstructionFlags.IsPurchasable) != UIAvailableConstructionFlags.None;
			isBuyoutInfluence = (availableConstructionInfo.Flag & UIAvailableConstructionFlags.IsPurchasableWithInfluence) != UIAvailableConstructionFlags.None;

			resourceCompagnon.Bind(depositInfo.Resource);
		}

		public override void Unbind() {
			resourceCompagnon.Unbind();
			settlementGuid = SimulationEntityGUID.Zero;
			constructibleName = Cyrotor.StaticString.Empty;
			tileIndex = -1;
			resource = ResourceType.None;
			base.Unbind();
		}

		public void Refresh(ConstructionFailureFlags failures) {
			button.UITransform.InteractiveSelf = failures == ConstructionFailureFlags.None;
			tooltip.Message = ResourceDepositPin.LocalizeTooltip(constructibleName, settlementGuid, resource, failures);
			resourceCompagnon.Refresh();
		}

		#region UIGeolocItem
		protected override void Load() {
			// The button is loaded before the base load. The click handler is attached after it
			// and detached first in Unload, so each Load/Unload pair adds and removes exactly one
			// handler.
			button.LoadIfNecessary();
			base.Load();
			button.LeftClick += Button_LeftClick;
		}

		protected override void Unload() {
			button.LeftClick -= Button_LeftClick;
			base.Unload();
		}
		#endregion

		private void Button_LeftClick(IUIButton source) {
			// Checks run in this order: influence buyout, then money buyout, otherwise a plain
			// enqueue at the item's world position.
			if (isBuyoutInfluence) {
				SandboxManager.PostOrder(new OrderBuyoutAvailableConstruction(settlementGuid, constructibleName, WorldPosition, OrderBuyoutAvailableConstruction.CurrencyTypes.Influence));
			} else if (isBuyoutMoney) {
				SandboxManager.PostOrder(new OrderBuyoutAvailableConstruction(settlementGuid, constructibleName, WorldPosition, OrderBuyoutAvailableConstruction.CurrencyTypes.Money));
			} else {
				SandboxManager.PostOrder(new OrderEnqueueConstructible(settlementGuid, constructibleName, WorldPosition));
			}			
		}
		#endregion
	}
}
