/*
 * Maps the camera's zoom ratio onto a list of camera layers. Each layer owns a zoom band and a set
 * of terrain render-feature selection flags, and the controller pushes the resulting on/off state
 * of every render feature to a RenderFeatureProvider. DoStart waits for the world controller and
 * the feature provider, then finds the PresentationCameraMover child and applies layer 0. After
 * that, OnLateUpdate moves the layer index whenever the zoom ratio leaves the current band.
 * OnCameraLayerChanged is the one place that merges the layer's flags, the optional camera
 * modifier and the hidden-feature mask, and then raises CameraLayerChanged. Most camera methods
 * forward to the mover, so they need DoStart to have finished.
 */
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Terrain;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationCameraController : PresentationController
    {
        [Serializable]
        public struct CameraLayerProfile
        {
            public PresentationCameraController.CameraLayer[] CameraLayers;

            public PresentationCameraController.CameraModifier[] CameraModifiers;

            /// <summary>
            /// Splits the zoom range [0, 1] into equal bands, one per CameraLayerNames entry. For
            /// example, with 4 names the step is 0.25: layers starting at 0 and 0.25 get
            /// SelectionFlags0 = 1, and layers starting at 0.5 and 0.75 get 2.
            /// </summary>
            public static PresentationCameraController.CameraLayerProfile CreateDefault()
            {
                PresentationCameraController.CameraLayerProfile result = default(PresentationCameraController.CameraLayerProfile);
                result.CameraLayers = new PresentationCameraController.CameraLayer[CameraLayerNames.Count];
                float layerStartRatio = 0.0f;
                // If CameraLayerNames.Count is 0 the loop never runs and the layer array is empty.
                float layerRatioStep = 1f / (float)CameraLayerNames.Count;
                for (int i = 0; i < CameraLayerNames.Count; i++)
                {
                    RenderFeatureFlags terrainRenderFeatureFlags = default(RenderFeatureFlags);
                    // The decision uses the band's start ratio, so a band that begins below the
                    // midpoint counts as the lower half even if it ends above it.
                    if (layerStartRatio < 0.5f)
                    {
                        terrainRenderFeatureFlags.SelectionFlags0 = 1U;
                    }
                    else
                    {
                        terrainRenderFeatureFlags.SelectionFlags0 = 2U;
                    }
                    result.CameraLayers[i] = new PresentationCameraController.CameraLayer
                    {
                        Name = (CameraLayerNames.Enum)i,
                        InRatio = layerStartRatio,
                        OutRatio = layerStartRatio + layerRatioStep,
                        TerrainRenderFeatureFlags = terrainRenderFeatureFlags
                    };
                    layerStartRatio += layerRatioStep;
                }
                // SetCameraLayerModifier indexes this array by (int)CameraModifierID, so entries
                // must stay in enum order. Entry 0 is default, whose ID is None, and
                // OnCameraLayerChanged treats that as "no modifier".
                result.CameraModifiers = new PresentationCameraController.CameraModifier[]
                {
                    default(PresentationCameraController.CameraModifier),
                    new PresentationCameraController.CameraModifier
                    {
                        ID = PresentationCameraController.CameraModifierID.Diplomacy,
                        Override = true,
                        MinZoomRatio = 0.3f,
                        MaxZoomRatio = 1f,
                        TerrainRenderFeatureFlags = new RenderFeatureFlags
                        {
                            SelectionFlags0 = 4U
                        },
                        Flags = (PresentationCameraController.CameraModifierFlags.DisableTooltips | PresentationCameraController.CameraModifierFlags.DisableHoveredFeedback)
                    },
                    new PresentationCameraController.CameraModifier
                    {
                        ID = PresentationCameraController.CameraModifierID.Timemap,
                        Override = true,
                        MinZoomRatio = 0.666f,
                        MaxZoomRatio = 1f,
                        TerrainRenderFeatureFlags = new RenderFeatureFlags
                        {
                            SelectionFlags0 = 2U
                        },
                        Flags = (PresentationCameraController.CameraModifierFlags.DisableTooltips | PresentationCameraController.CameraModifierFlags.DisableHoveredFeedback)
                    },
                    new PresentationCameraController.CameraModifier
                    {
                        ID = PresentationCameraController.CameraModifierID.Culture,
                        Override = true,
                        MinZoomRatio = 0.3f,
                        MaxZoomRatio = 1f,
                        TerrainRenderFeatureFlags = new RenderFeatureFlags
                        {
                            SelectionFlags0 = 4U
                        },
                        Flags = (PresentationCameraController.CameraModifierFlags.DisableTooltips | PresentationCameraController.CameraModifierFlags.DisableHoveredFeedback)
                    },
                    new PresentationCameraController.CameraModifier
                    {
                        ID = PresentationCameraController.CameraModifierID.Religion,
                        Override = true,
                        MinZoomRatio = 0.3f,
                        MaxZoomRatio = 1f,
                        TerrainRenderFeatureFlags = new RenderFeatureFlags
                        {
                            SelectionFlags0 = 4U
                        },
                        Flags = (PresentationCameraController.CameraModifierFlags.DisableTooltips | PresentationCameraController.CameraModifierFlags.DisableHoveredFeedback)
                    }
                };
                return result;
            }
        }

        [Flags]
        public enum CameraModifierFlags : uint
        {
            None = 0U,
            DisableTooltips = 1U,
            DisableHoveredFeedback = 2U
        }

        /// <summary>
        /// OnLateUpdate leaves a layer only when the zoom ratio goes strictly below InRatio or
        /// strictly above OutRatio.
        /// </summary>
        [Serializable]
        public struct CameraLayer
        {
            public CameraLayerNames.Enum Name;

            public float InRatio;

            public float OutRatio;

            public bool ColorizeTerritories;

            public RenderFeatureFlags TerrainRenderFeatureFlags;
        }

        public enum CameraModifierID
        {
            None,
            Diplomacy,
            Timemap,
            Culture,
            Religion
        }

        /// <summary>
        /// When ID is not None, Override makes this modifier replace the layer's selection flags
        /// and set the mover's zoom limits. Otherwise its flags are ORed into the layer's flags and
        /// the limits are left alone.
        /// </summary>
        [Serializable]
        public struct CameraModifier
        {
            public PresentationCameraController.CameraModifierID ID;

            public PresentationCameraController.CameraModifierFlags Flags;

            public bool Override;

            public float MinZoomRatio;

            public float MaxZoomRatio;

            public RenderFeatureFlags TerrainRenderFeatureFlags;
        }

        public static readonly float CameraLayerNameWidth = 100f;

        /// <summary>
        /// DoStart copies this into hiddenRenderFeatures, so it is the hidden mask at startup.
        /// </summary>
        [SerializeField]
        private RenderFeatureFlags defaultHiddenRenderFeatures = new RenderFeatureFlags
        {
            SelectionFlags0 = 256U
        };

        [SerializeField]
        private PresentationCameraController.CameraLayerProfile currentProfile = PresentationCameraController.CameraLayerProfile.CreateDefault();

        /// <summary>
        /// Runtime mask of features forced off whatever the layer selects. It is zero until DoStart
        /// copies the default into it.
        /// </summary>
        [NonSerialized]
        private RenderFeatureFlags hiddenRenderFeatures;

        /// <summary>
        /// Assigning this field directly does not reapply render states. SetCameraLayerModifier
        /// assigns it and then reapplies them.
        /// </summary>
        public PresentationCameraController.CameraModifier CameraLayerModifier;

        /// <summary>
        /// Index into currentProfile.CameraLayers. It is reset to 0 in DoStart and moved one step
        /// at a time by OnLateUpdate.
        /// </summary>
        private int currentLayerIndex;

        private PresentationCameraMover mercuryCameraMover;

        private RenderFeatureProvider featureProvider;

        [NonSerialized]
        private RenderFeaturesMetadata renderFeaturesMetadata;

        [NonSerialized]
        private bool showHiddenRenderFeature;

        /// <summary>
        /// Filled lazily by ShowGUI and used as toggle label j for feature j.
        /// </summary>
        [NonSerialized]
        private string[] renderFeatureNames;

        public float FocusDampingDuration
        {
            get
            {
                // These fallback values are returned while the mover is null, that is before
                // DoStart has found it or after DoShutdown.
                return (this.mercuryCameraMover != null) ? this.mercuryCameraMover.FocusDampingDuration : 0.1f;
            }
        }

        public float ZoomDampingDuration
        {
            get
            {
                return (this.mercuryCameraMover != null) ? this.mercuryCameraMover.ZoomDampingDuration : 0.2f;
            }
        }

        public float ZoomRatio
        {
            get
            {
                // Reports 0, the bottom of the range, while no mover exists.
                return (this.mercuryCameraMover != null) ? this.mercuryCameraMover.ZoomRatio : 0f;
            }
        }

        /// <summary>
        /// Returned by ref so callers can edit the profile in place. Edits reach the feature
        /// provider only on the next OnCameraLayerChanged.
        /// </summary>
        public ref PresentationCameraController.CameraLayerProfile CurrentProfile
        {
            get
            {
                return ref this.currentProfile;
            }
        }

        public ref PresentationCameraController.CameraLayer CurrentCameraLayer
        {
            get
            {
                // A ref into the array element, so writes through it change the stored layer
                // directly.
                return ref this.currentProfile.CameraLayers[this.currentLayerIndex];
            }
        }

        public CameraLayerNames.Enum CameraLayerName
        {
            get
            {
                return this.currentProfile.CameraLayers[this.currentLayerIndex].Name;
            }
        }

        /// <summary>
        /// Raised at the end of every OnCameraLayerChanged. That includes hidden-feature, modifier
        /// and GUI edits, not just layer switches.
        /// </summary>
        public event Action CameraLayerChanged;

        /// <summary>
        /// Arguments are (previous index, new index). It is raised only from OnLateUpdate.
        /// </summary>
        public event Action<int, int> CameraLayerIndexChanged;

        /// <summary>
        /// Treats the RenderFeatures value as a bitmask within SelectionFlags0 and reapplies states
        /// only if the mask actually changed. For example, a mask of 256 after hiding 4 becomes 260
        /// and triggers a reapply; hiding 4 again leaves 260 and does nothing.
        /// </summary>
        public void SetRenderFeatureHidden(RenderFeatures renderFeatures, bool hidden)
        {
            uint selectionFlags = this.hiddenRenderFeatures.SelectionFlags0;
            if (hidden)
            {
                this.hiddenRenderFeatures.SelectionFlags0 |= (uint)renderFeatures;
            }
            else
            {
                // The complement clears just the passed bits and keeps every other hidden bit.
                uint unhideMask = ~(uint)renderFeatures;
                this.hiddenRenderFeatures.SelectionFlags0 &= unhideMask;
            }
            if (this.hiddenRenderFeatures.SelectionFlags0 != selectionFlags)
            {
                this.OnCameraLayerChanged();
            }
        }

        public bool IsRenderFeatureHidden(RenderFeatures renderFeature)
        {
            // Returns true if any of the passed bits is hidden, not only if all of them are.
            return (this.hiddenRenderFeatures.SelectionFlags0 & (uint)renderFeature) > 0U;
        }

        /// <summary>
        /// A coroutine: each yield return null waits one frame. The order matters, because the
        /// provider must exist and have its dependencies resolved before the feature count and
        /// states are written to it.
        /// </summary>
        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();
            while (Presentation.PresentationWorldController == null)
            {
                yield return null;
            }
            // The provider is tried once before the loop, and the loop polls again each frame
            // until the lookup returns an instance.
            this.featureProvider = RenderContextAccess.GetInstance<RenderFeatureProvider>(0);
            while (this.featureProvider == null)
            {
                this.featureProvider = RenderContextAccess.GetInstance<RenderFeatureProvider>(0);
                yield return null;
            }
            while (!this.featureProvider.DependenciesResolved())
            {
                yield return null;
            }
            // The hidden mask must be set before the first OnCameraLayerChanged so that
            // default-hidden features are off from the first application.
            this.hiddenRenderFeatures = this.defaultHiddenRenderFeatures;
            this.featureProvider.SetRenderFeatureCount(RenderFeaturesUtils.RenderFeaturesCount);
            // The mover must be found before OnCameraLayerChanged, which writes its zoom limits.
            this.mercuryCameraMover = base.GetComponentInChildren<PresentationCameraMover>();
            this.mercuryCameraMover.RegisterActionMaps();
            Presentation.PresentationCameraController = this;
            // Starts on the first layer and applies its flags immediately, instead of waiting for
            // OnLateUpdate.
            this.currentLayerIndex = 0;
            this.OnCameraLayerChanged();
            Presentation.PresentationCameraController = this;
            this.OnPresentationControllerStarted();
            yield break;
        }

        public override IEnumerator DoShutdown()
        {
            // The global reference is cleared and event subscribers are dropped before the mover's
            // input action maps are unregistered.
            Presentation.PresentationCameraController = null;
            this.OnPresentationControllerShutdown();
            this.CameraLayerChanged = null;
            this.CameraLayerIndexChanged = null;
            if (this.mercuryCameraMover != null)
            {
                this.mercuryCameraMover.UnregisterActionMaps();
            }
            this.mercuryCameraMover = null;
            yield break;
        }

        /// <summary>
        /// Totals one feature-selection row per layer, plus an 18-pixel foldout line, plus 18
        /// pixels per render feature while the hidden list is expanded. For example, 4 layers with
        /// 20-pixel rows give 98; with the list open and 10 features it becomes 278.
        /// </summary>
        public float GetGUIHeight()
        {
            // The metadata asset is loaded from the asset database on first use and cached in a
            // non-serialized field.
            this.renderFeaturesMetadata = (this.renderFeaturesMetadata ?? AssetDatabase.LoadAsset<RenderFeaturesMetadata>(RenderFeaturesMetadata.InstanceGuid));
            int layerCount = (this.currentProfile.CameraLayers != null) ? this.currentProfile.CameraLayers.Length : 0;
            float guiHeight = this.renderFeaturesMetadata.GetFeatureSelectionGUISize(0f).y * (float)layerCount;
            float lineHeight = 18f;
            guiHeight += lineHeight;
            if (this.showHiddenRenderFeature)
            {
                int renderFeaturesCount = RenderFeaturesUtils.RenderFeaturesCount;
                guiHeight += (float)renderFeaturesCount * lineHeight;
            }
            return guiHeight;
        }

        /// <summary>
        /// Immediate-mode GUI that runs on every GUI pass. Each layer is copied, edited through ref
        /// by the metadata's selection widget, compared with the stored value and written back.
        /// Flag edits trigger a single OnCameraLayerChanged at the end, while hidden-feature
        /// toggles apply at once through SetRenderFeatureHidden.
        /// </summary>
        public void ShowGUI(Rect position)
        {
            bool hasLayerChanged = false;
            this.renderFeaturesMetadata = (this.renderFeaturesMetadata ?? AssetDatabase.LoadAsset<RenderFeaturesMetadata>(RenderFeaturesMetadata.InstanceGuid));
            int layerCount = (this.currentProfile.CameraLayers != null) ? this.currentProfile.CameraLayers.Length : 0;
            Vector2 featureSelectionGUISize = this.renderFeaturesMetadata.GetFeatureSelectionGUISize(0f);
            Rect lineRect = position;
            for (int i = 0; i < layerCount; i++)
            {
                lineRect.height = featureSelectionGUISize.y;
                Rect nameRect = lineRect;
                nameRect.width = PresentationCameraController.CameraLayerNameWidth;
                Rect flagsRect = lineRect;
                flagsRect.xMin = nameRect.xMax;
                PresentationCameraController.CameraLayer cameraLayer = this.currentProfile.CameraLayers[i];
                GUI.Label(nameRect, cameraLayer.Name.ToString());
                this.renderFeaturesMetadata.DisplayFeatureSelectionGUI(flagsRect, ref cameraLayer.TerrainRenderFeatureFlags);
                hasLayerChanged = (hasLayerChanged || !this.currentProfile.CameraLayers[i].TerrainRenderFeatureFlags.Equals(cameraLayer.TerrainRenderFeatureFlags));
                this.currentProfile.CameraLayers[i] = cameraLayer;
                lineRect.y += lineRect.height;
            }
            bool isExpandClicked = GUI.Button(lineRect, this.showHiddenRenderFeature ? "▼ Hidden Render Features" : "► Hidden Render Features");
            // When at least one layer exists, the button row keeps the height of the last layer
            // row.
            lineRect.y += lineRect.height;
            if (this.showHiddenRenderFeature)
            {
                float height = 18f;
                lineRect.height = height;
                this.renderFeatureNames = (this.renderFeatureNames ?? Enum.GetNames(typeof(RenderFeatures)));
                int renderFeaturesCount = RenderFeaturesUtils.RenderFeaturesCount;
                for (int j = 0; j < renderFeaturesCount; j++)
                {
                    bool isHidden = this.hiddenRenderFeatures.EnabledByRenderFeature(j);
                    bool shouldHide = GUI.Toggle(lineRect, isHidden, this.renderFeatureNames[j]);
                    if (shouldHide != isHidden)
                    {
                        // Passes the single bit 1 << j, so only that feature's hidden state
                        // changes.
                        this.SetRenderFeatureHidden((RenderFeatures)(1 << j), shouldHide);
                    }
                    lineRect.y += lineRect.height;
                }
            }
            this.showHiddenRenderFeature = (isExpandClicked ? (!this.showHiddenRenderFeature) : this.showHiddenRenderFeature);
            // Any edited layer triggers a reapply, even one that is not current; the reapply
            // always uses the current layer's flags.
            if (hasLayerChanged)
            {
                this.OnCameraLayerChanged();
            }
        }

        /// <summary>
        /// These forwarding methods use the mover without a null check, so they need DoStart to
        /// have completed and DoShutdown not to have run.
        /// </summary>
        public bool IsFocusing()
        {
            return this.mercuryCameraMover.IsFocusing();
        }

        public void StopFocusing()
        {
            this.mercuryCameraMover.StopFocusing();
        }

        public bool IsAnyInputAction()
        {
            return this.mercuryCameraMover.IsAnyInputAction();
        }

        public Vector3 GetUnityWorldPositionUnderScreenPosition(Vector2 posOnScreen)
        {
            return this.mercuryCameraMover.GetUnityWorldPositionUnderScreenPosition(posOnScreen);
        }

        /// <summary>
        /// Places the point at screen centre (0.5, 0.5). It passes -1 as the zoom level, as every
        /// CenterCameraAt overload does, while FocusCameraAt overloads pass an explicit zoom.
        /// </summary>
        public void CenterCameraAt(WorldPosition worldPosition)
        {
            Vector3 worldPositionInUnityWorld = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(worldPosition, true);
            this.mercuryCameraMover.FocusAt(worldPositionInUnityWorld, Vector2.one * 0.5f, -1f, 1f);
        }

        public void CenterCameraAt(int tileIndex)
        {
            Vector3 worldPositionInUnityWorld = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
            this.mercuryCameraMover.FocusAt(worldPositionInUnityWorld, Vector2.one * 0.5f, -1f, 1f);
        }

        /// <summary>
        /// screenPositionIn01 sets where on screen the point lands, from 0 to 1 on each axis.
        /// </summary>
        public void CenterCameraAt(WorldPosition worldPosition, Vector2 screenPositionIn01)
        {
            Vector3 worldPositionInUnityWorld = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(worldPosition, true);
            this.mercuryCameraMover.FocusAt(worldPositionInUnityWorld, screenPositionIn01, -1f, 1f);
        }

        public void CenterCameraAt(int tileIndex, Vector2 screenPositionIn01)
        {
            Vector3 worldPositionInUnityWorld = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
            this.mercuryCameraMover.FocusAt(worldPositionInUnityWorld, screenPositionIn01, -1f, 1f);
        }

        /// <summary>
        /// Converts the world position to Unity space, then passes the zoom level and time
        /// multiplier to the mover unchanged.
        /// </summary>
        public void FocusCameraAt(WorldPosition worldPosition, Vector2 screenPositionIn01, float zoomLevel, float focusTimeMultplier = 1f)
        {
            Vector3 worldPositionInUnityWorld = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(worldPosition, true);
            this.mercuryCameraMover.FocusAt(worldPositionInUnityWorld, screenPositionIn01, zoomLevel, focusTimeMultplier);
        }

        /// <summary>
        /// Uses screen centre, zoom level 0.05 and the normal focus time.
        /// </summary>
        public void FocusCameraAt(WorldPosition worldPosition)
        {
            this.FocusCameraAt(worldPosition, new Vector2(0.5f, 0.5f), 0.05f, 1f);
        }

        public void FocusCameraAt(WorldPosition worldPosition, Vector2? screenPositionIn01)
        {
            // Without a screen position this centres on screen, as the single-argument form does.
            this.FocusCameraAt(worldPosition, screenPositionIn01 ?? new Vector2(0.5f, 0.5f), 0.05f, 1f);
        }

        /// <summary>
        /// Only computes a camera position from the given zoom, angles and target; it does not move
        /// the camera.
        /// </summary>
        public Vector3 GetTheoricalCameraPosition(float zoomLevel, Vector3 cameraEulerAngles, Vector3 targetPositionInWorld, Vector2 targetPositionInScreen)
        {
            return this.mercuryCameraMover.GetTheoricalCameraPos(zoomLevel, cameraEulerAngles, targetPositionInWorld, targetPositionInScreen);
        }

        /// <summary>
        /// Takes a Unity-space position, so unlike the WorldPosition overloads no world controller
        /// conversion is done.
        /// </summary>
        public void FocusCameraAt(Vector3 positionInUnityWorld, Vector2 screenPositionIn01, float zoomLevel, float focusTimeMultplier = 1f)
        {
            this.mercuryCameraMover.FocusAt(positionInUnityWorld, screenPositionIn01, zoomLevel, focusTimeMultplier);
        }

        public void StartCameraSequenceTranslation(Vector3 startCameraPosition, Vector3 endCameraPosition, float duration, float dampingTime)
        {
            this.mercuryCameraMover.StartCameraSequencePan(startCameraPosition, endCameraPosition, duration, dampingTime);
        }

        /// <summary>
        /// A null modifier array or an ID at or past the array length is ignored. With the default
        /// profile's 5 entries, every CameraModifierID is valid. Passing None selects entry 0,
        /// which resets the zoom limits to 0..1.
        /// </summary>
        public void SetCameraLayerModifier(PresentationCameraController.CameraModifierID cameraModifierId)
        {
            if (this.currentProfile.CameraModifiers != null && (int)cameraModifierId < this.currentProfile.CameraModifiers.Length)
            {
                this.CameraLayerModifier = this.currentProfile.CameraModifiers[(int)cameraModifierId];
                this.OnCameraLayerChanged();
            }
        }

        /// <summary>
        /// Moves at most one layer per frame; a big zoom jump steps through layers over several
        /// frames. The index stays on the first or last layer if the zoom goes past the first
        /// or last band.
        /// </summary>
        internal override void OnLateUpdate()
        {
            float inRatio = this.currentProfile.CameraLayers[this.currentLayerIndex].InRatio;
            float outRatio = this.currentProfile.CameraLayers[this.currentLayerIndex].OutRatio;
            int previousLayerIndex = this.currentLayerIndex;
            float zoomRatio = this.ZoomRatio;
            // Moving down is tested first. A zoom ratio exactly equal to InRatio or OutRatio keeps
            // the current layer. For example, with 0.25-wide bands, layer 1 and zoom 0.8, the
            // index becomes 2 this frame and 3 on the next, since 0.8 > 0.75.
            if (zoomRatio < inRatio && this.currentLayerIndex > 0)
            {
                this.currentLayerIndex--;
                // Render states are updated before CameraLayerIndexChanged is raised, so its
                // subscribers already see the new layer applied.
                this.OnCameraLayerChanged();
            }
            else if (zoomRatio > outRatio && this.currentLayerIndex < this.currentProfile.CameraLayers.Length - 1)
            {
                this.currentLayerIndex++;
                this.OnCameraLayerChanged();
            }
            if (this.currentLayerIndex != previousLayerIndex && this.CameraLayerIndexChanged != null)
            {
                this.CameraLayerIndexChanged(previousLayerIndex, this.currentLayerIndex);
            }
        }

        /// <summary>
        /// Merges the current layer's flags with the modifier, applies the hidden mask and writes
        /// every feature's state. For example, layer flags 1 under the Diplomacy override become 4,
        /// and a feature is then enabled only if it is selected by 4 and not in hidden mask 256.
        /// </summary>
        private void OnCameraLayerChanged()
        {
            RenderFeatureFlags terrainRenderFeatureFlags = this.currentProfile.CameraLayers[this.currentLayerIndex].TerrainRenderFeatureFlags;
            if (this.CameraLayerModifier.ID != PresentationCameraController.CameraModifierID.None)
            {
                if (this.CameraLayerModifier.Override)
                {
                    this.mercuryCameraMover.MinZoomRatio = this.CameraLayerModifier.MinZoomRatio;
                    this.mercuryCameraMover.MaxZoomRatio = this.CameraLayerModifier.MaxZoomRatio;
                    // Only SelectionFlags0 is taken from the modifier; the layer's flags are
                    // discarded for this application.
                    terrainRenderFeatureFlags.SelectionFlags0 = this.CameraLayerModifier.TerrainRenderFeatureFlags.SelectionFlags0;
                }
                else
                {
                    // A non-override modifier leaves the mover's zoom limits as they were last
                    // set.
                    terrainRenderFeatureFlags.SelectionFlags0 |= this.CameraLayerModifier.TerrainRenderFeatureFlags.SelectionFlags0;
                }
            }
            else
            {
                // With no modifier, the zoom range goes back to the full 0 to 1.
                this.mercuryCameraMover.MinZoomRatio = 0f;
                this.mercuryCameraMover.MaxZoomRatio = 1f;
            }
            int renderFeaturesCount = RenderFeaturesUtils.RenderFeaturesCount;
            for (int i = 0; i < renderFeaturesCount; i++)
            {
                bool isSelectedByLayer = terrainRenderFeatureFlags.EnabledByRenderFeature(i);
                bool isHidden = this.hiddenRenderFeatures.EnabledByRenderFeature(i);
                bool isEnabled = isSelectedByLayer && !isHidden;
                // Every feature is written on each call, not just those whose state changed.
                this.featureProvider.SetRenderFeatureState(i, isEnabled, RenderFeatureProvider.SetRenderFeatureStateOption.None);
            }
            if (this.CameraLayerChanged != null)
            {
                this.CameraLayerChanged();
            }
        }
    }
}
