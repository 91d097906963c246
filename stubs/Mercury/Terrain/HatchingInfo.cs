// Stand-in for the game's terrain renderer HatchingInfo.
namespace Cyrotor.Mercury.Terrain
{
	public struct HatchingInfo
	{
		public float AngleIn01;
		public UnityEngine.Color Color;
		public float Scale;
		public float WidthIn01;
	}
}
