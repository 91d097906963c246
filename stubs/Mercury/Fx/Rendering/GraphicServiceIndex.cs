// Stand-in for the game's rendering indices of the render contexts of its graphic services.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public static class GraphicServiceIndex
	{
		public const int UIFx = 1;
	}
}
