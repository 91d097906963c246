// Stand-in for the game's data names of the visibility flags of a technology.
namespace Cyrotor.Mercury.Data.Simulation
{
	public static class TechnologyVisibility
	{
		public const TechnologyDefinition.VisibilityFlags Default = TechnologyDefinition.VisibilityFlags.Default;
	}
}
