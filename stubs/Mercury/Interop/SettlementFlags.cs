// Stand-in for the game's interop names of the settlement flags of a city.
namespace Cyrotor.Mercury.Interop
{
	public static class SettlementFlags
	{
		public const CityFlags None = CityFlags.None;

		public const CityFlags Annexed = CityFlags.Annexed;

		public const CityFlags IsUnderSiege = CityFlags.IsUnderSiege;
	}
}
