// Stand-in for the game's interop type SettlementCursorSnapshot.SpawnInfoCollection.
namespace Cyrotor.Mercury.Interop
{
	public partial class SettlementCursorSnapshot
	{
		public struct SpawnInfoCollection
		{
			public Cyrotor.Mercury.Interop.UnitSpawnInfo[] UnitSpawnInfos;

			public int Count;
		}
	}
}
