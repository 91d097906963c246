/*
 * Squadron cursor for transport-style actions. A left click on a tile that passes the subclass's
 * target test posts the subclass's order and tracks it, and the cursor returns to the plain
 * squadron cursor once that order is processed. Subclasses supply the order, the target test and
 * which tiles to highlight. The base binds the terrain debug and picking services on first use and
 * clears the highlight layer whenever the cursor goes back or deactivates.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using System;
using UnityEngine;
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class BaseSquadronTransportCursor : BaseSquadronCursor
	{
		public SimulationEntityGUID TargetGUID;

		protected TerrainDebuggingService terrainDebuggingService;
		protected ITerrainPickingService terrainPickingService;
		protected int debugLayerID;

		protected PostOrderTicket transportOrderTicket;

		protected abstract Order CreateOrder();
		protected abstract void DisplayPossiblePositions();
		/// <summary>
		/// Subclasses report whether the tile holds a target and put any blocking reasons in the
		/// flags; the WorldPosition overload needs both a true result and no flags.
		/// </summary>
		protected abstract bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags);

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				// A left click does nothing unless the tile under the cursor passes the target
				// test, and a null order also does nothing; only other buttons reach the base.
				if (!this.IsTargetAtPosition(this.worldPosition))
				{
					return;
				}
				Order order = this.CreateOrder();
				if (order != null)
				{
					this.transportOrderTicket = SandboxManager.PostAndTrackOrder(order);
					this.transportOrderTicket.UponCompletion(new Action(this.OnStrikeOrderCompleted));
					return;
				}
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		public override void Back()
		{
			DisplayPositionsDebug(false);
			Presentation.PresentationCursorController.ChangeToSquadronCursor(this.EntityGUID);
		}

		protected override void DeactivateCursor()
		{
			DisplayPositionsDebug(false);
			// Dropping the ticket turns a completion that arrives after deactivation into a no-op
			// in OnStrikeOrderCompleted.
			this.transportOrderTicket = null;
			this.TargetGUID = SimulationEntityGUID.Zero;
			base.DeactivateCursor();
		}

		protected virtual void OnStrikeOrderCompleted()
		{
			// Only a Processed result leaves the cursor; any other result keeps it active so the
			// player can pick again.
			if (this.transportOrderTicket != null && this.transportOrderTicket.Result == PostOrderResponse.Processed)
			{
				this.Back();
			}
		}

		protected virtual void DisplayPositionsDebug(bool show)
		{
			// The services and a debug layer keyed by the concrete type name are bound on the
			// first call, so that call may be a clear that shows nothing.
			if (this.terrainDebuggingService == null)
			{
				this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
				this.debugLayerID = this.terrainDebuggingService.BindDebugLayer(this.GetType().ToString());
				this.terrainPickingService = RenderContextAccess.GetInstance<ITerrainPickingService>();
			}
			if (show)
			{
				this.DisplayPossiblePositions();
				this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerID);
				return;
			}
			this.terrainDebuggingService.ClearHexagons(this.debugLayerID);
		}

		protected bool IsTargetAtPosition(WorldPosition position)
		{
			SquadronActionFailureFlags squadronActionFailureFlags;
			return this.IsTargetAtPosition(position.ToTileIndex(), out squadronActionFailureFlags) && squadronActionFailureFlags == SquadronActionFailureFlags.None;
		}
	}
}
