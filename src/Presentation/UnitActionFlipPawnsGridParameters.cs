/*
 * Carries the rounded angle, formation move behaviour and delay flag that UnitActionFlipPawnsGrid
 * passes to each FlipPawnsGrid call. When both sides flip, the defender receives AngleRounded plus
 * 180.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionFlipPawnsGridParameters : PresentationChoreographyActionParameters
	{
		public UnitActionFlipPawnsGridParameters(int angleRounded, FormationMoveBehaviour moveBehaviour, bool useDelay) : base()
		{
			this.AngleRounded = angleRounded;
			this.MoveBehaviour = moveBehaviour;
			this.UseDelay = useDelay;
		}

		public int AngleRounded;

		public FormationMoveBehaviour MoveBehaviour;

		public bool UseDelay;
	}
}
