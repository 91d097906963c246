/*
 * Shared base for army cursors that aim a damage action. It owns a terrain debug layer, bound on
 * first use, for showing candidate hexes. It broadcasts action failure flags through a static
 * event and returns to the plain army cursor of the same entity on Back. Subclasses supply the
 * hexes to paint and report failure flags through InvokeFailureFlagsChanged.
 */
using Cyrotor.Graphics;
using Cyrotor.Graphics.RenderContext;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Sandbox;
using System;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class BaseArmyDamageCursor : BaseArmyCursor
	{
		/// <summary>
		/// Static, so listeners hear from every instance of every subclass through this one event.
		/// </summary>
		public static event Action<ArmyActionFailureFlags> FailureFlagsChanged;

		public override void Back()
		{
			DisplayPositionsDebug(false);
			Presentation.PresentationCursorController.ChangeToArmyCursor(EntityGUID);
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			// Flags from the previous tile are cleared to None before the base class handles the
			// move.
			FailureFlagsChanged?.Invoke(ArmyActionFailureFlags.None);
			base.OnPositionChanged(newPosition, oldPosition);
		}

		protected override void DeactivateCursor()
		{
			DisplayPositionsDebug(false);
			damageOrderTicket = null;
			UnitGUID = SimulationEntityGUID.Zero;
			base.DeactivateCursor();
		}

		protected virtual void DisplayPositionsDebug(bool show)
		{
			// The service and its layer are fetched once per cursor and then kept. The layer is
			// named after the concrete runtime type, so each subclass binds its own.
			if (terrainDebuggingService == null)
			{
				terrainDebuggingService = RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.TerrainDebuggingService>(0);
				debugLayerID = terrainDebuggingService.BindDebugLayer(GetType().ToString());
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

		protected abstract void DisplayPossiblePositions();

		protected void InvokeFailureFlagsChanged(ArmyActionFailureFlags failureFlags)
		{
			FailureFlagsChanged?.Invoke(failureFlags);
		}

		/// <summary>
		/// Static, so one value is shared by all army damage cursors.
		/// </summary>
		public static DamageActionType DamageActionType;

		public SimulationEntityGUID UnitGUID;

		protected TerrainDebuggingService terrainDebuggingService;

		protected int debugLayerID;

		protected PostOrderTicket damageOrderTicket;
	}
}
