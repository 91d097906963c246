/*
 * Base for squadron cursors that strike a tile. On each hover and left click it asks the subclass,
 * through IsTargetAtPosition, whether the tile holds a target and which failure flags apply, then
 * broadcasts those flags through a static event. A click proceeds only when every set flag is in
 * ValidActionFailureFlags; the subclass then either posts the order or opens the declare-war modal
 * built in the constructor. SendStrikeOrder tracks the posted order and returns to the squadron
 * cursor once the order is validated. A terrain debug layer, bound on first use, paints the
 * hovered tile when it is a valid target.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using System;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Presentation
{
	public abstract partial class BaseSquadronDamageCursor : BaseSquadronCursor
	{
		/// <summary>
		/// Static, so it is shared by all instances of every subclass.
		/// </summary>
		public static event Action<SquadronActionFailureFlags> FailureFlagsChanged;

		public override void OnClick(MouseButton mouseButton)
		{
			switch (mouseButton)
			{
			case MouseButton.Left:
			{
				// A tile without a target ends the click without raising the event, so listeners
				// keep the flags last raised on hover.
				if (!IsTargetAtPosition(worldPosition.ToTileIndex(), out var squadronActionFailureFlags, ref targetedEntityGuid))
				{
					break;
				}
				BaseSquadronDamageCursor.FailureFlagsChanged?.Invoke(squadronActionFailureFlags);
				// Flags outside ValidActionFailureFlags block the order. Example: ZOCProtected
				// alone passes and reaches SendOrderOrOpenWarModal, but the same flag combined
				// with any flag outside the set stops the click.
				if ((squadronActionFailureFlags & ~ValidActionFailureFlags) != 0)
				{
					break;
				}
				SendOrderOrOpenWarModal(squadronActionFailureFlags);
				break;
			}
			default:
				base.OnClick(mouseButton);
				break;
			}
		}

		public override void Back()
		{
			DisplayPositionsDebug(false);
			Presentation.PresentationCursorController.ChangeToSquadronCursor(EntityGUID);
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			// Unlike a click, a hover raises the flags even when no target is found, so the
			// display follows the hovered tile.
			IsTargetAtPosition(worldPosition.ToTileIndex(), out var squadronActionFailureFlags, ref targetedEntityGuid);
			BaseSquadronDamageCursor.FailureFlagsChanged?.Invoke(squadronActionFailureFlags);
		}

		protected override void DeactivateCursor()
		{
			DisplayPositionsDebug(false);
			// Dropping the ticket makes a late completion callback see null and skip Back.
			strikeOrderTicket = null;
			UnitGUID = SimulationEntityGUID.Zero;
			base.DeactivateCursor();
		}

		protected virtual void OnStrikeOrderCompleted()
		{
			// Back runs only for a validated order; any other result leaves the cursor in place.
			if (strikeOrderTicket != null && strikeOrderTicket.Result == PostOrderResponse.Validated)
			{
				Back();
			}
		}

		protected virtual void DisplayPositionsDebug(bool show)
		{
			// Both services are fetched once per cursor; the layer is named after the concrete
			// runtime type.
			if (terrainDebuggingService == null)
			{
				terrainDebuggingService = RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.TerrainDebuggingService>(0);
				debugLayerID = terrainDebuggingService.BindDebugLayer(GetType().ToString());
				terrainPickingService = RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.ITerrainPickingService>(0);
			}
			if (show)
			{
				DisplayPossiblePositions();
				terrainDebuggingService.DisplayDebugLayer(debugLayerID);
			}
			else
			{
				terrainDebuggingService.ClearHexagons(debugLayerID);
			}
		}

		/// <summary>
		/// Paints, on the debug layer, the hovered tile when the squadron can strike there.
		/// </summary>
		protected virtual void DisplayPossiblePositions()
		{
			SimulationEntityGUID targetGUID = targetedEntityGuid;
			if (worldPosition.IsWorldPositionValid() && IsTargetAtPosition(worldPosition.ToTileIndex(), out SquadronActionFailureFlags squadronActionFailureFlags, ref targetGUID) && (squadronActionFailureFlags & ~ValidActionFailureFlags) == 0)
			{
				terrainDebuggingService.SetHexagonColor(debugLayerID, worldPosition.ToHexagonOffsetCoords(), new UnityEngine.Color(0.5f, 0.5f, 1f, 0.5f));
			}
		}

		/// <summary>
		/// For a strike cursor that previews its damage: drops the preview in flight, repaints the
		/// debug layer for the position and, when the squadron can strike there, asks for the
		/// preview of a strike by the selected units on that tile.
		/// </summary>
		protected void UpdatePreviewRequest(WorldPosition position)
		{
			ICursorWithBombardPreview previewCursor = this as ICursorWithBombardPreview;
			if (previewCursor == null)
			{
				return;
			}

			previewCursor.DismissRequestBombardPreview();
			DisplayPositionsDebug(false);
			DisplayPositionsDebug(true);
			SimulationEntityGUID targetGUID = targetedEntityGuid;
			bool isTarget = position.IsWorldPositionValid() && IsTargetAtPosition(position.ToTileIndex(), out SquadronActionFailureFlags squadronActionFailureFlags, ref targetGUID) && (squadronActionFailureFlags & ~ValidActionFailureFlags) == 0;
			if (isTarget)
			{
				// Uses the selection array whenever it has any slots; otherwise it sends a
				// one-element array holding UnitGUID.
				SimulationEntityGUID[] involvedUnits = (SelectedUnits != null && SelectedUnits.Length > 0) ? SelectedUnits : new SimulationEntityGUID[1] { UnitGUID };
				previewCursor.SendRequestBombardPreview(EntityGUID, involvedUnits, DamageActionType, position.ToTileIndex());
			}
		}

		public abstract SquadronActionType GetSquadronActionType();

		protected abstract Order CreateOrder();

		protected abstract void SendOrderOrOpenWarModal(SquadronActionFailureFlags failureFlags);

		protected bool IsTargetAtPosition(WorldPosition position)
		{
			SquadronActionFailureFlags squadronActionFailureFlags;
			// Overload that discards the failure flags but still updates targetedEntityGuid
			// through the ref argument.
			return IsTargetAtPosition(position.ToTileIndex(), out squadronActionFailureFlags, ref targetedEntityGuid);
		}

		protected abstract bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags, ref SimulationEntityGUID targetGUID);

		protected void SendStrikeOrder()
		{
			Order order = CreateOrder();
			// The order is tracked so OnStrikeOrderCompleted can read its result; each new order
			// replaces the ticket.
			strikeOrderTicket = SandboxManager.PostAndTrackOrder(order);
			strikeOrderTicket.UponCompletion(OnStrikeOrderCompleted);
			SendAudioEvent(AudioEvents.BombardCursorClick);
		}

		/// <summary>
		/// Static, shared by all squadron damage cursors, and passed to the bombard preview
		/// request.
		/// </summary>
		public static DamageActionType DamageActionType;

		/// <summary>
		/// Static and assignable; flags in this set still let an order go through under the OnClick
		/// test.
		/// </summary>
		public static SquadronActionFailureFlags ValidActionFailureFlags = SquadronActionFailureFlags.ZOCProtected | SquadronActionFailureFlags.ProjectSupressed;

		public SimulationEntityGUID UnitGUID;

		protected TerrainDebuggingService terrainDebuggingService;

		protected ITerrainPickingService terrainPickingService;

		protected int debugLayerID;

		protected PostOrderTicket strikeOrderTicket;

		protected MessageModalWindow.Message declareWarMessage;

		public BaseSquadronDamageCursor()
		{
			InitializeModal();
		}

		private void InitializeModal()
		{
			// Built once per instance and reused. No has no callback, while Yes runs the
			// subclass's accept handler.
			declareWarMessage = new MessageModalWindow.Message
			{
				Title = "%ModalConfirmDeclareWarAndOrderTitle",
				Description = string.Empty,
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.No, null, true),
					new MessageBoxButton.Data(MessageBox.Choice.Yes, MessageModalWindow_AcceptDeclareWarAndPostOrder, false)
				}
			};
		}

		protected abstract bool MessageModalWindow_AcceptDeclareWarAndPostOrder();
	}
}
