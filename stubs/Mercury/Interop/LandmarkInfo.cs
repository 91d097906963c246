// Stand-in for the game's interop type LandmarkInfo.
namespace Cyrotor.Mercury.Interop
{
	public partial struct LandmarkInfo
	{
		public Cyrotor.Mercury.WorldPosition[] WorldPositions;
	}
}
