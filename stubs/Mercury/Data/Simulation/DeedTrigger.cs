// Stand-in for the game's data DeedTrigger: what a competitive deed's notification focuses on.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class DeedTrigger
	{
		public enum FocusModeType
		{
			None,
			Society,
			Religion
		}

		public enum FocusType
		{
			None,
			Tile
		}
	}
}
