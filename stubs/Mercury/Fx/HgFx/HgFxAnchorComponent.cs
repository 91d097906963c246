// Stand-in for the effects system's anchor component; nothing renders.
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Fx.HgFx
{
	public class HgFxAnchorComponent : LoadableBehaviour
	{
		public enum RenderModeEnum
		{
			None = 0,
			Normal = 1,
			Single = 2,
			DistantWorld = 3,
			DistantWorldBattleMask = 4,
			Back = 5,
			Queued = 6,
			MAIN = 7,
			GHOST = 8,
			Enabled = 9,
			GhostBlocked = 10,
			Loop = 11,
			Invalid = 12,
			Valid = 13,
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
			SET = 15,
			SET_MATERIAL = 16,
			CHANGE = 17,
			CHANGE_MATERIAL = 18,
		}

		public int AnchorIndex { get; private set; }

		public uint RevisionIndex { get; private set; }

		public UnityEngine.Color PrimaryColor { get; private set; }

		public UnityEngine.Color SecondaryColor { get; private set; }

		public UnityEngine.Color TertiaryColor { get; private set; }

		public static bool GeneralResolveDependencies(int renderContextIndex, ref FxComponentBlobHgFxAnchorDataBuffer buffer)
		{
			return true;
		}

		public void SetColors(UnityEngine.Color primary, UnityEngine.Color secondary, UnityEngine.Color tertiary)
		{
			this.PrimaryColor = primary;
			this.SecondaryColor = secondary;
			this.TertiaryColor = tertiary;
		}
	}
}
