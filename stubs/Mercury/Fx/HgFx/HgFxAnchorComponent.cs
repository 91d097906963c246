// Stand-in for the game's effects HgFxAnchorComponent.
namespace Cyrotor.Mercury.Fx.HgFx
{
	public class HgFxAnchorComponent
	{
		public enum RenderModeEnum
		{
			None = 0,
			Normal = 1,
			Single = 2,
			DistantWorld = 3,
			DistantWorldBattleMask = 4,
		}

		public enum EventNameEnum
		{
			None = 0,
			NONE = 1,
			Start = 2,
			Created = 3,
			HasBeenRevealed = 4,
			Spawn = 5,
			Replacing = 6,
			Update = 7,
			Ungarrisoned = 8,
			Selected = 9,
			Ransack = 10,
			Idle = 11,
			SelectionCursor = 12,
			Destroy = 13,
			Death = 14,
		}
	}
}
