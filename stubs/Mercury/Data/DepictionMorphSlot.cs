// Stand-in for the game's data DepictionMorphSlot.
namespace Cyrotor.Mercury.Data
{
	public enum DepictionMorphSlot
	{
		None = 0,
		ChestTop = 1,
		GlutesBack = 2,
		NeckBase = 3,
		PelvisCenter = 4,
	}
}
