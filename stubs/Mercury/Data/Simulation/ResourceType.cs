// Stand-in for the game's data ResourceType.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum ResourceType
	{
		None = 0,
		InfluenceGeneration = 1 << 0,
		Count = 1 << 1,
	}
}
