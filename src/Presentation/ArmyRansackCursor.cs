/*
 * Ransack cursor built on the damage-cursor base. Pointer moves request feedback for a fixed
 * action with no penultimate tile. Activation subscribes to RansackCursorSnapshot changes and
 * starts it for the army and the local empire; deactivation unsubscribes and stops it. Each change
 * stores the snapshot's ransack previews and redraws them as colored hexagons on a debug layer.
 */
using Cyrotor;
using Cyrotor.Graphics.Tiles.Task;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class ArmyRansackCursor : BaseArmyDamageCursor
	{
		private static PathArmyAction forcedArmyAction = (PathArmyAction)128;

		/// <summary>
		/// Set only by the snapshot change handler; it holds the snapshot's array rather than a
		/// copy.
		/// </summary>
		protected ArrayWithFrame<RansackInfoPreview> ransackInfo;

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, -1);
		}

		protected override void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			base.ActivateCursor(armyGuid);
			// Subscribed here and removed in DeactivateCursor before Stop, so the handler lives
			// exactly as long as the cursor is active.
			Cyrotor.Mercury.Interop.Snapshots.RansackCursorSnapshot.PresentationDataChanged += RansackCursorSnapshot_PresentationDataChanged;
			Cyrotor.Mercury.Interop.Snapshots.RansackCursorSnapshot.Start(armyGuid, (int)Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
		}

		protected override void ActivateTutorialDomain()
		{
			// Sets the tutorial domain without a specific entity (SimulationEntityGUID.Zero).
			Presentation.PresentationTutorialController.SetCursorDomain((TutorialDomain)1048576, SimulationEntityGUID.Zero);
		}

		protected override void DeactivateCursor()
		{
			Cyrotor.Mercury.Interop.Snapshots.RansackCursorSnapshot.PresentationDataChanged -= RansackCursorSnapshot_PresentationDataChanged;
			Cyrotor.Mercury.Interop.Snapshots.RansackCursorSnapshot.Stop();
			base.DeactivateCursor();
		}

		protected override void DisplayPossiblePositions()
		{
			Color white = new Color(1f, 1f, 1f, 0.3f);
			Color red = new Color(1f, 0f, 0f, 0.5f);
			for (int index = ransackInfo.Length - 1; index >= 0; index--)
			{
				ref RansackInfoPreview preview = ref ransackInfo.Data[index];
				// Entries whose flags equal exactly this one value are not drawn. No failure draws
				// white at 30% alpha; any other failure draws red at 50% alpha.
				if (preview.FailureFlags != (ArmyActionFailureFlags)(ArmyActionFailureFlags_Part1)4096)
				{
					OffsetCoords hexagonOffsetFromTileIndex = WorldPosition.GetHexagonOffsetFromTileIndex(preview.TileIndex);
					if (preview.FailureFlags == ArmyActionFailureFlags.None)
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

		private void RansackCursorSnapshot_PresentationDataChanged()
		{
			ransackInfo = Cyrotor.Mercury.Interop.Snapshots.RansackCursorSnapshot.PresentationData.RansackInfo;
			DisplayPositionsDebug(true);
		}
	}
}
