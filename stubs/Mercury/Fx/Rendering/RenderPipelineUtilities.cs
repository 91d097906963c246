// Stand-in for the game's effects RenderPipelineUtilities.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public class RenderPipelineUtilities
	{
	}
}
