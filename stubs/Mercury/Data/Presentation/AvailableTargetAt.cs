// Stand-in for the game's data AvailableTargetAt.
namespace Cyrotor.Mercury.Data.Presentation
{
	public struct AvailableTargetAt
	{
		public dynamic TargetGuid;
		public int TargetTileIndex;
	}
}
