// Stand-in for the game's interop type RequestTimemap.ExplorationData.
namespace Cyrotor.Mercury.Interop
{
	public partial class RequestTimemap
	{
		public struct ExplorationData
		{
			public byte[] Keys;

			public int[] Tiles;
		}
	}
}
