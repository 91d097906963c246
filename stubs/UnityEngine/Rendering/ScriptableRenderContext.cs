// Stand-in for the engine's ScriptableRenderContext and culling types.
namespace UnityEngine.Rendering
{
	/// <summary>
	/// Every method here does nothing and Cull returns an empty default, whereas Unity runs command
	/// buffers, culls and renders on Submit.
	/// </summary>
	public struct ScriptableRenderContext
	{
		public void ExecuteCommandBuffer(CommandBuffer commandBuffer)
		{
		}

		public void SetupCameraProperties(Camera camera)
		{
		}

		public void SetupCameraProperties(Camera camera, bool stereoSetup)
		{
		}

		public CullingResults Cull(ref ScriptableCullingParameters parameters)
		{
			return default(CullingResults);
		}

		public void Submit()
		{
		}

		public void DrawSkybox(Camera camera)
		{
		}
	}

	public struct ScriptableCullingParameters
	{
		public int cullingMask { get; set; }
		public float shadowDistance { get; set; }
		public int cullingPlaneCount { get; set; }
	}

	public struct CullingResults
	{
	}

	public abstract class RenderPipelineAsset : ScriptableObject
	{
		protected abstract RenderPipeline CreatePipeline();

		internal RenderPipeline InternalCreatePipeline()
		{
			return this.CreatePipeline();
		}
	}

	public abstract class RenderPipeline
	{
		public bool disposed { get; private set; }

		protected abstract void Render(ScriptableRenderContext context, Camera[] cameras);

		protected virtual void Dispose(bool disposing)
		{
		}

		internal void InternalDispose()
		{
			this.Dispose(true);
			this.disposed = true;
		}
	}

	public static class GraphicsSettings
	{
		public static RenderPipelineAsset renderPipelineAsset { get; set; }
		public static bool useScriptableRenderPipelineBatching { get; set; }
		public static bool lightsUseLinearIntensity { get; set; }
	}
}
