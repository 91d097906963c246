/*
 * Cursor for an army's steal-territory action. Activation starts StealTerritoryCursorSnapshot for
 * the army and local empire, hides the mouse cursor window and shows a debug hexagon layer. Each
 * snapshot change copies the previews into stealInfos and recolors the tiles. Pointer moves
 * request feedback for a fixed action and look up the hovered tile in stealInfos, raising
 * HoveredTileStealableChanged when the hovered tile changes.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Context.Thread.Main;
using Cyrotor.Graphics.Tiles.Task;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class ArmyStealTerritoryCursor : BaseArmyCursor
	{
		private static PathArmyAction forcedArmyAction = (PathArmyAction)4096;

		/// <summary>
		/// Private copy of the snapshot's previews; null until the first data change, and both
		/// drawing and lookup treat null as no data.
		/// </summary>
		private StealTerritoryInfoPreview[] stealInfos;

		private TerrainDebuggingService terrainDebuggingService;

		private int debugLayerID;

		/// <summary>
		/// Starts at 0 and changes only on a move to a different tile, so the event fires once per
		/// tile entered.
		/// </summary>
		private int currentHoveredTileIndex;

		/// <summary>
		/// Arguments: tile index, whether a preview exists for it, its failure flags, and its cost.
		/// </summary>
		public event Action<int, bool, AffinityActionFailureFlags, FixedPoint> HoveredTileStealableChanged;

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, -1);
			int tileIndex = newPosition.ToTileIndex();
			// State is computed on every move, but it is reported only when the tile changes.
			GetTileStealableState(tileIndex, out bool isTileCandidateForStealing, out AffinityActionFailureFlags failureFlags, out FixedPoint stealCost);
			if (currentHoveredTileIndex != tileIndex)
			{
				currentHoveredTileIndex = tileIndex;
				this.HoveredTileStealableChanged?.Invoke(currentHoveredTileIndex, isTileCandidateForStealing, failureFlags, stealCost);
			}
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		protected override void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			base.ActivateCursor(armyGuid);
			Cyrotor.Mercury.Interop.Snapshots.StealTerritoryCursorSnapshot.PresentationDataChanged += StealTerritoryCursorSnapshot_DataChanged;
			Cyrotor.Mercury.Interop.Snapshots.StealTerritoryCursorSnapshot.Start(armyGuid, (int)Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			ShowMouseCursorWindow = false;
			// Draws at once from whatever stealInfos holds; before any data change, nothing is
			// colored.
			DisplayPositionsDebug(true);
		}

		protected override void DeactivateCursor()
		{
			Cyrotor.Mercury.Interop.Snapshots.StealTerritoryCursorSnapshot.PresentationDataChanged -= StealTerritoryCursorSnapshot_DataChanged;
			Cyrotor.Mercury.Interop.Snapshots.StealTerritoryCursorSnapshot.Stop();
			DisplayPositionsDebug(false);
			base.DeactivateCursor();
		}

		protected void DisplayPositionsDebug(bool show)
		{
			if (terrainDebuggingService == null)
			{
				terrainDebuggingService = Cyrotor.Graphics.RenderContextAccess.GetInstance<TerrainDebuggingService>(0);
				// The service and a layer named after the runtime type are fetched once and then
				// kept for later calls.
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

		protected void DisplayPossiblePositions()
		{
			Color white = new Color(1f, 1f, 1f, 0.3f);
			Color red = new Color(1f, 0f, 0f, 0.5f);
			if (stealInfos == null)
			{
				return;
			}
			for (int index = stealInfos.Length - 1; index >= 0; index--)
			{
				ref StealTerritoryInfoPreview preview = ref stealInfos[index];
				// Entries with this flag bit set are not drawn. Zero flags draw white, and any
				// other flags draw red.
				if (((long)preview.FailureFlags & 0x2000000L) == 0L)
				{
					OffsetCoords hexagonOffsetFromTileIndex = WorldPosition.GetHexagonOffsetFromTileIndex(preview.TileIndex);
					if (preview.FailureFlags == 0)
					{
						terrainDebuggingService.SetHexagonColor(debugLayerID, hexagonOffsetFromTileIndex, white);
					}
					else
					{
						terrainDebuggingService.SetHexagonColor(debugLayerID, hexagonOffsetFromTileIndex, red);
					}
				}
			}
		}

		private void StealTerritoryCursorSnapshot_DataChanged()
		{
			Cyrotor.Mercury.Interop.StealTerritoryCursorSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.StealTerritoryCursorSnapshot.PresentationData;
			int infoCount = presentationData.StealTerritoryInfo.Length;
			// The buffer is resized to the current count, so only entries from this update are
			// searched and drawn.
			if (stealInfos == null || stealInfos.Length != infoCount)
			{
				Array.Resize(ref stealInfos, infoCount);
			}
			// Copies exactly infoCount entries; redrawing only recolors hexagons and does not call
			// DisplayDebugLayer again.
			Array.Copy(presentationData.StealTerritoryInfo, stealInfos, presentationData.StealTerritoryInfo.Length);
			DisplayPossiblePositions();
		}

		/// <summary>
		/// Linear scan where the first matching tile wins. With previews for tiles 12 and 40,
		/// hovering 40 returns true with the second entry's flags and cost, and hovering 7 returns
		/// false, zero flags and zero cost.
		/// </summary>
		private void GetTileStealableState(int tileIndex, out bool isTileCandidateForStealing, out AffinityActionFailureFlags failureFlags, out FixedPoint stealCost)
		{
			if (tileIndex == -1 || stealInfos == null)
			{
				isTileCandidateForStealing = false;
				failureFlags = (AffinityActionFailureFlags)0L;
				stealCost = FixedPoint.Zero;
				return;
			}
			int infoCount = stealInfos.Length;
			for (int i = 0; i < infoCount; i++)
			{
				ref StealTerritoryInfoPreview preview = ref stealInfos[i];
				if (preview.TileIndex == tileIndex)
				{
					isTileCandidateForStealing = true;
					failureFlags = preview.FailureFlags;
					stealCost = preview.Cost;
					return;
				}
			}
			isTileCandidateForStealing = false;
			failureFlags = (AffinityActionFailureFlags)0L;
			stealCost = FixedPoint.Zero;
		}
	}
}
