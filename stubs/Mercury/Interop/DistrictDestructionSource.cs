// Stand-in for the game's interop enum DistrictDestructionSource.
namespace Cyrotor.Mercury.Interop
{
	public enum DistrictDestructionSource
	{
		None,
		Event,
		MinorDecay,
		RuinDecay
	}
}
