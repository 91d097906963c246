// Stand-in for the game's data UINoConstructionReason.
namespace Cyrotor.Mercury.Data.UI
{
	public enum UINoConstructionReason
	{
		None = 0,
		NothingToQueue = 1,
		NothingScheduled = 2,
	}
}
