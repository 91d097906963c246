/*
 * Input for PawnActionMove: a ready-made point list and the charging flag applied to the pawn
 * before it moves.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMoveParameters : PresentationChoreographyActionParameters
	{
		public PresentationPawn.MoveAlongPoints MoveAlongPoints;

		public bool IsCharging;

		public PawnActionMoveParameters(PresentationPawn.MoveAlongPoints moveAlongPoints, bool isCharging)
		{
			this.MoveAlongPoints = moveAlongPoints;
			this.IsCharging = isCharging;
		}
	}
}
