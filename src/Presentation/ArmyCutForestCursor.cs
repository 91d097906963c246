/*
 * Cursor for a single fixed army action. On activation and on every pointer move, it requests
 * pathfinding feedback for forcedArmyAction with no penultimate tile (-1). Its activation starts
 * ArmyCutForestCursorSnapshot for the army, and deactivation stops the feedback and then the
 * snapshot. Back returns to the army cursor while the army GUID is valid, and to the default
 * cursor otherwise.
 */
using Cyrotor.Graphics.Tiles.Task;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public class ArmyCutForestCursor : BaseArmyCursor
	{
		private static PathArmyAction forcedArmyAction = (PathArmyAction)256;

		public override void Back()
		{
			if (EntityGUID.IsValid)
			{
				Presentation.PresentationCursorController.ChangeToArmyCursor(EntityGUID);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, -1);
		}

		protected override void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			base.ActivateCursor(armyGuid);
			Cyrotor.Mercury.Interop.Snapshots.ArmyCutForestCursorSnapshot.Start(armyGuid);
			// Requested once on activation so feedback exists before the pointer first moves.
			AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, -1);
		}

		protected override void DeactivateCursor()
		{
			StopDynamicPathfindingFeedback();
			Cyrotor.Mercury.Interop.Snapshots.ArmyCutForestCursorSnapshot.Stop();
			base.DeactivateCursor();
		}
	}
}
