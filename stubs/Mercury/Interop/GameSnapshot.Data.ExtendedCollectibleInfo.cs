// Stand-in for the game's interop type GameSnapshot.Data.ExtendedCollectibleInfo: the loots of one collectible.
namespace Cyrotor.Mercury.Interop
{
	public partial class GameSnapshot
	{
		public partial class Data
		{
			public struct ExtendedCollectibleInfo
			{
				public Cyrotor.Mercury.Interop.LootInfo[] Loots;

				public int LootCount
				{
					get
					{
						return this.Loots != null ? this.Loots.Length : 0;
					}
				}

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
