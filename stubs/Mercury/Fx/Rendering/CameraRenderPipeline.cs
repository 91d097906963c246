// Stand-in for the effects system's per-camera render pipeline base; nothing renders.
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.Mercury.Fx.Rendering
{
	public class CameraRenderPipeline
	{
		public CameraRenderPipeline(string name, Camera camera, RenderPipelineAsset globalSettings)
		{
			this.Name = name;
			this.Camera = camera;
			this.GlobalSettings = globalSettings;
		}

		public string Name { get; private set; }

		public Camera Camera { get; private set; }

		public RenderPipelineAsset GlobalSettings { get; private set; }

		public virtual CameraRenderPipelineFlags Status()
		{
			return CameraRenderPipelineFlags.None;
		}

		public virtual bool Render(ScriptableRenderContext context, bool dontNeedAnUpToDateRender)
		{
			return false;
		}

		public virtual void Dispose()
		{
		}
	}
}
