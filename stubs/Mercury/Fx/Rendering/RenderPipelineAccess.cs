// Stand-in for the effects system's access to the running render pipeline; none runs unless one is set.
namespace Cyrotor.Mercury.Fx.Rendering
{
	public static class RenderPipelineAccess
	{
		public static RenderPipeline RenderPipeline { get; set; }
	}
}
