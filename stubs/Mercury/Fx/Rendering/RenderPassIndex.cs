// Stand-in for the game's rendering indices of its render passes.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public enum RenderPassIndex
	{
		UIFxGBuffer = 0,
	}
}
