// Stand-in for the game's data CameraSequenceAction_Display.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_Display : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public struct DisplayPerType
		{
			public DisplayType Type;
			public bool Display;
		}

		public enum DisplayType
		{
			None = 0,
			Frontier = 1,
			Grid = 2,
			Resources = 3,
			Feedbacks = 4,
			HexagonIcons = 5,
			FogOfWar = 6,
		}

		public Cyrotor.Mercury.Data.CameraSequenceAction_Display.DisplayPerType[] Displays;
		public bool RestoreAtEnd;
	}
}
