/*
 * Base for cursors that place a constructible in a settlement. Activate records the settlement and
 * creates a ghost mesh component on first use. It then loads onto the ghost's channel 0 the asset
 * for the constructible name, the local empire's building visual affinity and its era. A left
 * click on a valid position posts an order chosen by god mode and BuyoutActionType, then switches
 * to the settlement cursor unless shift is held and repeating is allowed. Deactivate clears the
 * ghost and resets every placement field; OnClick reads currentPosition and
 * isCurrentPositionValid, which this class itself only resets.
 */
using Cyrotor.Graphics.RenderContext;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class BaseConstructiblePlacementCursor : Cursor
	{
		public SimulationEntityGUID SettlementGUID
		{
			get
			{
				return settlementGUID;
			}
		}

		/// <summary>
		/// When false, even a shifted click leaves for the settlement cursor after posting.
		/// </summary>
		protected virtual bool CanRepeatPlacement
		{
			get
			{
				return true;
			}
		}

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			this.settlementGUID = settlementGUID;
			// Each activation starts invalid, so clicks are ignored until the position is marked
			// valid.
			isCurrentPositionValid = false;
			Presentation.PresentationEntityFactoryController.SetSelectedSettlement(settlementGUID);
			// The ghost component is created on the first activation and kept for later ones;
			// Deactivate only clears it and disables it.
			if (mouseGhostLevelBuildComponent == null)
			{
				mouseGhostLevelBuildComponent = Presentation.PresentationEntityMeshController.CreatePresentationLevelBuildComponent("ConstructiblePlacementCursor.Ghost");
				mouseGhostLevelBuildComponent.gameObject.SetActive(true);
			}
			mouseGhostLevelBuildComponent.SetRandomSeed(0);
			StaticString constructibleDefinitionName = GetConstructibleDefinitionName();
			// With no name, channel 0 is cleared so no ghost of an earlier constructible stays
			// visible.
			if (!StaticString.IsNullOrEmpty(constructibleDefinitionName))
			{
				StaticString eraVisualAffinityDefinitionName = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.BuildingVisualAffinityDefinitionName;
				int eraIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex;
				ghostRequest = AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(ref constructibleDefinitionName, ref eraVisualAffinityDefinitionName, eraIndex, 0f);
				// isCurrentPositionValid was set false a few steps above, so this always picks
				// GHOST at activation.
				mouseGhostLevelBuildComponent.SetChannel(0, ref ghostRequest, isCurrentPositionValid ? Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.RenderModeEnum.MAIN : HgFxAnchorComponent.RenderModeEnum.GHOST, true);
			}
			else
			{
				mouseGhostLevelBuildComponent.ClearChannel(0);
			}
			base.Activate(settlementGUID);
		}

		public override void Deactivate()
		{
			Presentation.PresentationEntityFactoryController.SetSelectedSettlement(SimulationEntityGUID.Zero);
			if (mouseGhostLevelBuildComponent != null)
			{
				mouseGhostLevelBuildComponent.Clear();
				mouseGhostLevelBuildComponent.enabled = false;
			}
			// Resetting BuyoutActionType to InvalidType makes the next placement post a plain
			// enqueue order unless a buyout type is set again.
			ConstructibleDefinitionName = StaticString.Empty;
			BuyoutActionType = ActionType.InvalidType;
			settlementGUID = SimulationEntityGUID.Zero;
			currentPosition = WorldPosition.Invalid;
			isCurrentPositionValid = false;
			ghostRequest = default(AssetReferenceRepositoryRequest);
			base.Deactivate();
		}

		public override void Back()
		{
			// Falls back to the default cursor when no valid settlement is recorded.
			if (settlementGUID.IsValid)
			{
				Presentation.PresentationCursorController.ChangeToSettlementCursor(settlementGUID);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				// A click on an invalid position does nothing: no order is posted and no audio
				// plays.
				if (!isCurrentPositionValid)
				{
					return;
				}
				// In god mode the construction is posted as complete and BuyoutActionType is not
				// consulted.
				if (GodMode.Enabled)
				{
					StartSendingConstructionOrder(new OrderCompleteAvailableConstruction(SettlementGUID, ConstructibleDefinitionName, currentPosition));
				}
				else
				{
					SendConstructionOrder();
				}
				SendAudioEvent(AudioEvents.DistrictPlacementCursorClick);
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Posts the order without tracking it and reports a BuildDistrict completion to the
		/// tutorial. Holding either shift key keeps this cursor active only when CanRepeatPlacement
		/// is true; otherwise the settlement cursor takes over. Returns true in every case.
		/// </summary>
		protected virtual bool StartSendingConstructionOrder(Interop.Order order)
		{
			SandboxManager.PostOrder(order);
			Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.BuildDistrict, SimulationEntityGUID.Zero, true);
			bool isLeftShiftDown = UnityEngine.Input.GetKey(KeyCode.LeftShift);
			bool isRightShiftDown = UnityEngine.Input.GetKey(KeyCode.RightShift);
			bool isShiftDown = isLeftShiftDown || isRightShiftDown;
			if (!CanRepeatPlacement || !isShiftDown)
			{
				Presentation.PresentationCursorController.ChangeToSettlementCursor(settlementGUID);
			}
			return true;
		}

		protected bool SendConstructionOrder()
		{
			// Maps BuyoutActionType to an order. InvalidType enqueues normally, and the three buy
			// types choose a diplomacy, culture or population buyout. Any other value is only
			// logged and no order is posted.
			if (BuyoutActionType == ActionType.InvalidType)
			{
				StartSendingConstructionOrder(new OrderEnqueueConstructible(SettlementGUID, ConstructibleDefinitionName, currentPosition));
			}
			else if (BuyoutActionType == ActionType.BuyDistrict)
			{
				StartSendingConstructionOrder(new OrderBuyoutAvailableConstruction(SettlementGUID, ConstructibleDefinitionName, currentPosition, OrderBuyoutAvailableConstruction.CurrencyTypes.RuralDiplomacy));
			}
			else if (BuyoutActionType == ActionType.BuyDistrictWithCulture)
			{
				StartSendingConstructionOrder(new OrderBuyoutAvailableConstruction(SettlementGUID, ConstructibleDefinitionName, currentPosition, OrderBuyoutAvailableConstruction.CurrencyTypes.RuralCulture));
			}
			else if (BuyoutActionType == ActionType.BuyDistrictWithPopulation)
			{
				StartSendingConstructionOrder(new OrderBuyoutAvailableConstructionWithPopulation
				{
					SettlementGUID = SettlementGUID,
					ConstructibleName = ConstructibleDefinitionName,
					WorldPosition = currentPosition
				});
			}
			else
			{
				Diagnostics.LogError("Unhandled Buyout ActionType: '" + BuyoutActionType.ToString() + "'");
			}
			return true;
		}

		/// <summary>
		/// Override point for the ghost asset loaded by Activate; by default it returns the public
		/// field.
		/// </summary>
		protected virtual StaticString GetConstructibleDefinitionName()
		{
			return ConstructibleDefinitionName;
		}

		/// <summary>
		/// With the default GetConstructibleDefinitionName, an empty name here means Activate shows
		/// no ghost.
		/// </summary>
		public StaticString ConstructibleDefinitionName = StaticString.Empty;

		public ActionType BuyoutActionType = ActionType.InvalidType;

		[RenderContext]
		protected SimulationEntityGUID settlementGUID = SimulationEntityGUID.Zero;

		/// <summary>
		/// Stays Invalid until set; Deactivate restores Invalid.
		/// </summary>
		protected WorldPosition currentPosition = WorldPosition.Invalid;

		protected bool isCurrentPositionValid;

		protected PresentationLevelBuildComponent mouseGhostLevelBuildComponent;

		protected AssetReferenceRepositoryRequest ghostRequest;
	}
}
