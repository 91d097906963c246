/*
 * Cursor for the unit-transfer army action. It requests pathfinding feedback for a fixed action,
 * with no penultimate tile on activation and the current penultimate candidate on pointer moves.
 * Back returns to the army cursor when the army GUID is valid.
 */
using Cyrotor.Graphics.Tiles.Task;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public class ArmyTransferUnitsCursor : BaseArmyCursor
	{
		private static PathArmyAction forcedArmyAction = (PathArmyAction)9;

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
			// Moves pass the penultimate candidate, while activation passes -1.
			AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, penultimateTileIndexCandidate);
		}

		protected override void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			base.ActivateCursor(armyGuid);
			AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, -1);
		}
	}
}
