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

		public int AnchorIndex;
		public bool Loaded;
		public int RevisionIndex;
		public bool enabled;
		public dynamic transform;

		public void LoadIFN()
		{
		}

		public void SetColors(UnityEngine.Color arg0, UnityEngine.Color arg1, UnityEngine.Color arg2)
		{
		}

		public static bool GeneralResolveDependencies(int arg0, ref dynamic arg1)
		{
			return default;
		}
	}
}
