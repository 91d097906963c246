// Stand-in for the game's renderer indices of its render passes.
namespace Cyrotor.Mercury.Renderer
{
	public enum RenderPassIndex
	{
		UIFxGBuffer = 0,
	}
}
