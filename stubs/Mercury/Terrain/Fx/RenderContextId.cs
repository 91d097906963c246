// Stand-in for the terrain renderer's render context identifiers.
namespace Cyrotor.Mercury.Terrain.Fx
{
	public static class RenderContextId
	{
		public const int Main = 0;
	}
}
