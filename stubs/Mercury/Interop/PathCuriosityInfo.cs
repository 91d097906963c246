// Stand-in for the game's interop type PathCuriosityInfo.
namespace Cyrotor.Mercury.Interop
{
	public struct PathCuriosityInfo
	{
		public int PathState;

		public int PathLength;

		public int[] CuriositiesTileIndex;

		public int Index;
	}
}
