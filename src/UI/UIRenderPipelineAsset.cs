/*
 * Provides an asset that creates a UI render pipeline for a camera. Each frame the pipeline first
 * binds the UI effects camera's matrices. When that camera's service does not register its own
 * command buffers, the pipeline runs them for the UI effects pass itself. It then binds its own
 * camera's properties and runs the command buffer of each active UI view that has one. Its status
 * always reports visible, and it adds the UI flag while the shared list of background-hiding
 * screens is non-empty.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Graphics;
    using Cyrotor.Mercury.Fx;
    using Cyrotor.Mercury.Fx.Rendering;
    using Cyrotor.UI;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Rendering;

    [CreateAssetMenu(fileName = "New UI RenderPipeline", menuName = "Cyrotor/Graphics/RenderPipeline/UI RenderPipeline")]
    public class UIRenderPipelineAsset : CameraRenderPipelineAsset
    {
        /// <summary>
        /// Static, so every pipeline instance sees the same list; Status only checks whether it
        /// holds any entries.
        /// </summary>
        public static List<UIAbstractShowable> ScreensThatHideBackground = new List<UIAbstractShowable>();

        public override CameraRenderPipeline Create(Camera camera, RenderPipelineAsset globalSettings)
        {
            return new UIRenderPipeline(camera, globalSettings, this);
        }

        private class UIRenderPipeline : CameraRenderPipeline
        {
            private UIRenderPipelineAsset settings;

            private CameraGraphicService uiFxCameraGraphicService;
            /// <summary>
            /// Reused across frames and cleared before each fill, so buffers gathered on the
            /// previous frame are not executed again.
            /// </summary>
            private List<CommandBuffer> commandBuffersCache = new List<CommandBuffer>();


            public UIRenderPipeline(Camera camera, RenderPipelineAsset globalSettings, UIRenderPipelineAsset settings) : base(settings.name, camera, globalSettings)
            {
                this.settings = settings;
            }

            public override void Dispose()
            {
                base.Dispose();

                this.uiFxCameraGraphicService = null;
                this.commandBuffersCache = null;
                this.settings = null;
            }

            public override bool Render(ScriptableRenderContext context, bool dontNeedAnUpToDateRender)
            {
                // Fx
                this.RenderUIFx(ref context, RenderPassIndex.UIFxGBuffer);

                // Render
                List<UIView> allViews = UIView.AllActiveViews;
                // Camera properties are bound again here because RenderUIFx may have bound the
                // effects camera on the same context, and the views must draw with this pipeline's
                // camera.
                context.SetupCameraProperties(this.Camera);
                for (int j = 0; j < allViews.Count; j++)
                {
                    if (allViews[j].CommandBuffer != null)
                        context.ExecuteCommandBuffer(allViews[j].CommandBuffer);
                }
                // Returns true no matter how many views had a command buffer.
                return true;
            }

            public override CameraRenderPipelineFlags Status()
            {
                CameraRenderPipelineFlags flags = CameraRenderPipelineFlags.Visible;

                if (ScreensThatHideBackground.Count > 0)
                {
                    flags |= CameraRenderPipelineFlags.HasUI;
                }

                return flags;
            }

            private void RenderUIFx(ref ScriptableRenderContext context, RenderPassIndex renderPass)
            {
                if (this.uiFxCameraGraphicService == null)
                {
                    // The service is looked up lazily and cached; while the lookup returns null it
                    // is retried every frame and both effects steps are skipped.
                    this.uiFxCameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(GraphicServiceIndex.UIFx);
                }

                // Binding camera uniforms
                if (this.uiFxCameraGraphicService != null)
                {
                    context.SetupCameraProperties(this.uiFxCameraGraphicService.Camera);

                    Matrix4x4 currentViewMatrix, currentProjectionMatrix;
                    using var cbs = new CommandBufferScope($"Setup Fx camera uniforms ", ref context);
                    {
                        const bool invertY = false;
                        const bool jittered = true;
                        // Binds matrices for the full screen size, with no offset, the whole
                        // viewport rect, no Y flip and jitter enabled.
                        RenderPipelineUtilities.BindCameraMatrixUniforms(this.uiFxCameraGraphicService.Camera, new Vector2(Screen.width, Screen.height), Vector2.zero, new Rect(0, 0, 1, 1), cbs.Commands, invertY, jittered, out currentViewMatrix, out currentProjectionMatrix);
                    }
                }

                // If thit settings does not allow CameraComponent to automatically register the command buffers, then we do it manually.
                //
                if (this.uiFxCameraGraphicService != null && !this.uiFxCameraGraphicService.AutoRegisterCommandBuffersToCamera)
                {
                    this.commandBuffersCache.Clear();
                    RenderPass pass = new RenderPass((int)renderPass);
                    this.uiFxCameraGraphicService.GetCommandBuffers(pass, this.commandBuffersCache);
                    foreach (CommandBuffer cb in this.commandBuffersCache)
                    {
                        context.ExecuteCommandBuffer(cb);
                    }
                }
            }
        }
    }
}
