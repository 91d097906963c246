// Stand-in for the game's interop names of the buyout flags of an available construction.
namespace Cyrotor.Mercury.Interop
{
	public static class AvailableConstructionFlag
	{
		public const UIAvailableConstructionFlags IsMoneyBuyoutable = UIAvailableConstructionFlags.IsPurchasable;

		public const UIAvailableConstructionFlags IsInfluenceBuyoutable = UIAvailableConstructionFlags.IsPurchasableWithInfluence;
	}
}
