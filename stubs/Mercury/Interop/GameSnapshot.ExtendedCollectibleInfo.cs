// Stand-in for the game's interop snapshot data: the loots of a collectible.
namespace Cyrotor.Mercury.Interop
{
	public partial class GameSnapshot
	{
		public partial class Data
		{
			public struct ExtendedCollectibleInfo
			{
				public int LootCount;

				public Cyrotor.Mercury.Interop.LootInfo[] Loots;

				public Cyrotor.Mercury.Interop.LootInfo this[int index]
				{
					get
					{
						return this.Loots[index];
					}
				}
			}
		}
	}
}
