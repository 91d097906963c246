/*
 * Before each camera cull, reads silhouette and hidden render states from a RenderFeatureProvider
 * and publishes them as global shader floats. When the hidden state is exactly 1, it removes the
 * pawn layer from the camera's culling mask, and it restores the layer when the state drops below
 * 1. Services are found per render context and cached. Load registers the pre-cull callback and
 * makes the pawn layer visible; Unload unregisters and drops the cached services. ShaderStrings
 * holds the two property names, which are loaded before use.
 */
using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Fx;
using UnityEngine;


namespace Cyrotor.Mercury.Presentation
{
    public class CharacterRenderFeatures : LoadableBehaviour
    {
        [SerializeField]
        private int renderContext;
        [SerializeField]
        private RenderFeatureSelector silhouetteRenderFeatureSelector = RenderFeatureSelector.DefaultValue;
        [SerializeField]
        private RenderFeatureSelector hiddenRenderFeatureSelector = RenderFeatureSelector.DefaultValue;
        [SerializeField]
        private float onPreCullPriority;
        [SerializeField, UnityLayer]
        private int presentationPawnLayerMask;

        [System.NonSerialized]
        private RenderFeatureProvider renderFeatureProvider;
        [System.NonSerialized]
        private CameraGraphicService cameraGraphicService;

        /// <summary>
        /// True while this component has taken the pawn layer out of the mask, so the mask changes
        /// only on transitions.
        /// </summary>
        [System.NonSerialized]
        private bool hidden;

        protected override bool ResolveDependencies()
        {
            // ?? keeps services found on an earlier attempt, so a failed resolve can be retried
            // without looking them up again.
            this.renderFeatureProvider = this.renderFeatureProvider ?? RenderContextAccess.GetInstance<RenderFeatureProvider>(this.renderContext);
            this.cameraGraphicService = this.cameraGraphicService ?? RenderContextAccess.GetInstance<CameraGraphicService>(this.renderContext);

            bool renderFeatureProviderReady = this.renderFeatureProvider != null
                && this.renderFeatureProvider.DependenciesResolved()
                && this.renderFeatureProvider.Initialized;

            bool cameraGraphicServiceReady = this.cameraGraphicService != null
                && this.cameraGraphicService.DependenciesResolved();

            return base.ResolveDependencies() && renderFeatureProviderReady && cameraGraphicServiceReady;
        }

        protected void OnEnable()
        {
            this.LoadIFN();
        }

        protected override void OnDisable()
        {
            this.UnloadIFN();
        }

        protected override void Load()
        {
            // Loads the property IDs before the pre-cull callback, which reads MaterialId, is
            // registered.
            ShaderStrings.Load();
            base.Load();

            cameraGraphicService.RegisterPreCullEvent(OnPreCullEvent, this.onPreCullPriority, this);

            // Starts with the pawn layer visible, matching hidden being false.
            this.cameraGraphicService.Camera.cullingMask |= 1 << this.presentationPawnLayerMask;
        }

        protected override void Unload()
        {
            cameraGraphicService.UnregisterPreCullEvent(OnPreCullEvent, this);
            
            base.Unload();

            this.renderFeatureProvider = null;
            this.cameraGraphicService = null;
            this.hidden = false;
        }

        private void OnPreCullEvent(Camera camera)
        {
            float silhouetteRenderState = this.renderFeatureProvider.ComputeRenderState(this.silhouetteRenderFeatureSelector);
            Shader.SetGlobalFloat(ShaderStrings.CharacterSilhouetteRenderState.MaterialId, silhouetteRenderState);

            float hiddenRenderState = this.renderFeatureProvider.ComputeRenderState(this.hiddenRenderFeatureSelector);
            Shader.SetGlobalFloat(ShaderStrings.CharacterHiddenRenderState.MaterialId, hiddenRenderState);

            // Only exactly 1 hides the pawns; a value such as 0.5 still changes the shader float
            // but leaves the mask alone.
            if (hiddenRenderState == 1.0f && !this.hidden)
            {
                this.hidden = true;
                // Clears the layer bit, for example mask 0b1000000000 with layer 9 becomes 0.
                camera.cullingMask = camera.cullingMask & ~(1 << this.presentationPawnLayerMask);
            }
            else if (hiddenRenderState < 1.0f && this.hidden)
            {
                this.hidden = false;
                camera.cullingMask = camera.cullingMask | (1 << this.presentationPawnLayerMask);
            }
        }

        #region Shader strings
        /// <summary>
        /// Exposes all shader string for the current component
        /// </summary>
        public static class ShaderStrings
        {
            /// <summary>
            /// Ensures all shader strings are loaded
            /// </summary>
            public static void Load()
            {
                CharacterSilhouetteRenderState.Load();
                CharacterHiddenRenderState.Load();
            }

            public static ShaderString CharacterSilhouetteRenderState = "_CharacterSilhouetteRenderState";
            public static ShaderString CharacterHiddenRenderState = "_CharacterHiddenRenderState";
        }
        #endregion
    }

}
