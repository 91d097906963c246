// Stand-in for the game's data TileVisibilityPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct TileVisibilityPrerequisite
	{
		public enum TileVisibilityConstraint
		{
			None = 0,
		}

		public TileVisibilityConstraint Constraint;
	}
}
