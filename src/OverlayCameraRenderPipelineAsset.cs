/*
 * Builds a minimal per-camera render pipeline for overlay cameras. It culls, binds camera
 * uniforms, optionally clears, then draws opaque and/or transparent renderers as the asset's two
 * flags allow. Create gives each camera a nested pipeline that keeps a reference to this asset, so
 * toggling RenderOpaque or RenderTransparent affects every pipeline it created on its next Render.
 */
using Cyrotor.Mercury.Fx.Rendering;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.Mercury
{
	[CreateAssetMenu(fileName = "New OverlayCameraRenderPipelineAsset", menuName = "Cyrotor/Graphics/RenderPipeline/Overlay RenderPipeline")]
	public class OverlayCameraRenderPipelineAsset : CameraRenderPipelineAsset
	{
		private class RenderPipeline : CameraRenderPipeline
		{
			private OverlayCameraRenderPipelineAsset settings;

			private CameraRenderEnvironment current = new CameraRenderEnvironment();

			public RenderPipeline(Camera camera, RenderPipelineAsset globalSettings, OverlayCameraRenderPipelineAsset settings)
				: base(settings.name, camera, globalSettings)
			{
				this.settings = settings;
			}

			/// <summary>
			/// While the loading screen is visible, reports Pending, AlwaysDirty and
			/// AllowMultipleRenderPerFrame. Otherwise it reports no flags.
			/// </summary>
			public override CameraRenderPipelineFlags Status()
			{
				if (LoadingScreen.Visible)
				{
					return CameraRenderPipelineFlags.Pending | CameraRenderPipelineFlags.AlwaysDirty | CameraRenderPipelineFlags.AllowMultipleRenderPerFrame;
				}
				return CameraRenderPipelineFlags.None;
			}

			public override bool Render(ScriptableRenderContext context, bool dontNeedAnUpToDateRender)
			{
				current.RenderContext = context;
				current.Camera = base.Camera;
				// If the camera yields no culling parameters, nothing is drawn and Render returns
				// false.
				if (!base.Camera.TryGetCullingParameters(out var parameters))
				{
					return false;
				}
				current.CullResults = context.Cull(ref parameters);
				// The last argument is true only when the camera renders to the screen, i.e. it
				// has no target texture.
				RenderPipelineUtilities.BindCameraUniforms(current, false, current.Camera.targetTexture == null);
				CameraClearFlags clearFlags = current.Camera.clearFlags;
				if (clearFlags != CameraClearFlags.Nothing)
				{
					using CommandBufferScope commandBufferScope = new CommandBufferScope("Clear RenderTarget", current.RenderContext);
					// Depth is always cleared, but color only for SolidColor or Skybox, using the
					// background color converted to linear. A Depth flag therefore clears depth
					// and keeps color.
					commandBufferScope.Commands.ClearRenderTarget(clearDepth: true, clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox, current.Camera.backgroundColor.linear);
				}
				if (settings.RenderOpaque)
				{
					RenderPipelineUtilities.RenderAllOpaqueRenderers(current);
				}
				if (settings.RenderTransparent)
				{
					RenderPipelineUtilities.RenderAllTransparentRenderers(current);
				}
				return true;
			}

			public override void Dispose()
			{
				base.Dispose();
				// Drops the asset reference after base disposal so the pipeline no longer reads
				// the asset's flags.
				settings = null;
			}
		}

		public bool RenderOpaque = true;

		public bool RenderTransparent = true;

		public override CameraRenderPipeline Create(Camera camera, RenderPipelineAsset globalSettings)
		{
			return new RenderPipeline(camera, globalSettings, this);
		}
	}
}
