// Stand-in for the game's renderer indices of the render contexts of its graphic services.
namespace Cyrotor.Mercury.Renderer
{
	public static class GraphicServiceIndex
	{
		public const int UIFx = 1;
	}
}
