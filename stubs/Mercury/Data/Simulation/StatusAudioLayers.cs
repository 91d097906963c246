// Stand-in for the game's data StatusAudioLayers.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum StatusAudioLayers
	{
		None = 0,
		Ambiance = 1 << 0,
		AllDistrictLayers = 1 << 1,
	}
}
