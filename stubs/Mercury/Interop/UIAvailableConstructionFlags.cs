// Stand-in for the game's interop flags UIAvailableConstructionFlags.
namespace Cyrotor.Mercury.Interop
{
	[System.Flags]
	public enum UIAvailableConstructionFlags
	{
		None = 0,
		IsPurchasable = 1,
		IsPurchasableWithInfluence = 2
	}
}
