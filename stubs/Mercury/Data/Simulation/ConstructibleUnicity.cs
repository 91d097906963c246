// Stand-in for the game's data ConstructibleUnicity.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum ConstructibleUnicity
	{
		None = 0,
	}
}
