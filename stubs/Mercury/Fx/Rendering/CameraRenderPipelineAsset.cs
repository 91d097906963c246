// Stand-in for the game's effects CameraRenderPipelineAsset.
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderPipelineAsset : ScriptableObject
	{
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

		public virtual CameraRenderPipeline Create(Camera camera, RenderPipelineAsset globalSettings)
		{
			return default;
		}
	}
}
