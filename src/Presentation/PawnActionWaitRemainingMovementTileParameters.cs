/*
 * Holds the number of steps back from the path end that PawnActionWaitRemainingMovementTile waits
 * for.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitRemainingMovementTileParameters : PresentationChoreographyActionParameters
	{
		public int TileDistance;

		public PawnActionWaitRemainingMovementTileParameters(int tileDistance)
		{
			TileDistance = tileDistance;
		}
	}
}
