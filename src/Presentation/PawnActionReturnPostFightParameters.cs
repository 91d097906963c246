/*
 * Input for a post-fight return. UnitToFace may be null or not loaded; the action then uses the
 * shared fallback face unit.
 */
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionReturnPostFightParameters : PresentationChoreographyActionParameters
	{
		public PresentationUnit UnitToFace;

		public WorldPosition DefenderUnitPosition;
	}
}
