// Stand-in for the game's data TechnologyUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TechnologyUIMapper : Cyrotor.UI.UIMapper
	{
		public int TechTreeX;
		public int TechTreeY;
		public string OptionalUnlockTechnologyMovie;
	}
}
