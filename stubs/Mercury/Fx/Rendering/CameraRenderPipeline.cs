// Stand-in for the game's effects CameraRenderPipeline.
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderPipeline
	{
		public enum Camera
		{
			None = 0,
			TryGetCullingParameters = 1,
		}

		public virtual CameraRenderPipelineFlags Status()
		{
			return default;
		}

		public virtual bool Render(ScriptableRenderContext context, bool dontNeedAnUpToDateRender)
		{
			return default;
		}

		public virtual void Dispose()
		{
		}
	}
}
