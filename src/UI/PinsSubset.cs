/*
 * Maintains a set of UI pins that follow world positions, reusing pooled pin objects and per-data
 * caches. Derived classes register entries through RegisterData and UnregisterData and supply
 * relevance, world position and line index; RefreshIfDirty re-evaluates relevance of dirty caches,
 * and OnPreRender recomputes world and screen positions, shows or hides pins and places them.
 * Dirty state lives at two levels: subset-wide DirtyFlags decide whether a pass runs, and each
 * PinCache's own flags decide which stages it repeats. A cache and a pin slot point at each other
 * by index until the hidden pin raises OnVisibleFalse. SetPinsWindow must precede DoPostLoad,
 * which instantiates preloaded pins under the window's roots.
 */
#region

using System;
using System.Collections;
using Cyrotor.Framework.Asset;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI {
    public abstract class PinsSubset : IPinsSubset {
        /// <summary>
        /// Profiler sample labels, filled by InitializeSamples from the concrete type name.
        /// </summary>
        private string refreshIfDirtySample;
        private string preRenderSample;
        private string refreshDataSample;
        private string refreshPinCachesSample;
        private string refreshPinsPositionSample;
        private string onRefreshPinsPositionSample;
        private string refreshPinsPositionCacheSample;
        private string refreshPinsPositionVisibilitySample;
        private string refreshPinsPositionWorldPositionSample;
        private string refreshPinsPositionScreenPositionSample;
        private string refreshPinsPositionPositionSample;
        private string isDataRelevantSample;
        private string showPinSample;
        private string hidePinSample;
        private string hideEndPinSample;

        [SerializeField]
        private PrefabReference pinPrefabReference;

        [SerializeField]
        private int numberOfPreloadedPins = 3;

        /// <summary>
        /// Size of the first instantiated pin, captured once while still zero; derived classes can
        /// overwrite it by ref through PinWidthHeight.
        /// </summary>
        private Vector2 pinWidthHeight = Vector2.zero;
        /// <summary>
        /// Caches are pooled by index; PinCache.Clear is given to the pool and is also written back
        /// when a cache is released.
        /// </summary>
        private StructPool<PinCache> pinCachesPool = new StructPool<PinCache>(PinCache.Clear);
        /// <summary>
        /// Indices of caches handed out by GetOrCreatePinCache and not yet released; derived
        /// classes read it through CurrentPinCacheCount and GetPinCacheIndex.
        /// </summary>
        private PerformanceList<int> currentPinCacheIndices;
        /// <summary>
        /// Mutable struct stored in a field, so its methods have to be called on the field itself
        /// for their changes to persist.
        /// </summary>
        private PinsPool pinsPool;
        private PinsSubsetConfigDefinition configDefinition;
        /// <summary>
        /// -1 means no config matches the current camera layer, which makes RefreshHiddenByConfig
        /// hide the subset.
        /// </summary>
        private int configIndex = -1;
        private bool isHiddenByConfig;
        private bool isLoaded;
        private bool isActivated;
        /// <summary>
        /// Set when IsReadyForActivation refused a TryActivate; cleared by a successful activation
        /// or by Deactivate.
        /// </summary>
        private bool isActivationPending;
        private DirtyFlags dirty;
        private IPinsWindow pinsWindow;

        #region Required implementation

        protected abstract void RefreshData();
        protected abstract bool IsDataRelevant(int dataIndex);
        protected abstract Vector3 ComputeWorldPosition(int dataIndex);
        protected abstract int ComputeLineIndex(int dataIndex);

        #endregion

        #region Interop methods

        /// <summary>
        /// Binds a pooled pin, preferably one already under the root of the cache's line,
        /// cross-links both indices, then shows it and pushes its data. Pins not marked
        /// AlwaysOnForeground become the first sibling, which in Unity UI draws them beneath the
        /// other pins under the same parent.
        /// </summary>
        private void ShowPin(int cacheIndex, bool instant) {
            ref var cache = ref this.pinCachesPool.Get(cacheIndex);
            var lineIndex = this.ComputeLineIndex(cache.DataIndex);
            var pinIndex = this.pinsPool.GetOrCreate(this, lineIndex);
            ref var pinSlot = ref this.pinsPool.Get(pinIndex);

            cache.PinIndex = pinIndex;
            pinSlot.CacheIndex = cacheIndex;

            pinSlot.Pin.Bind(ref cache, this);
            pinSlot.Pin.Show(instant);
            pinSlot.Pin.RefreshData(ref cache, this);

            if (pinSlot.Pin.AlwaysOnForeground == false) {
                pinSlot.Pin.UITransform.transform.SetAsFirstSibling();
            }

            this.OnPinShown(pinSlot.Pin, ref cache, instant);
        }

        /// <summary>
        /// Only starts hiding: cache and slot stay linked until the pin raises OnVisibleFalse, so a
        /// hiding pin still counts as shown in RefreshPinsPosition.
        /// </summary>
        private void HidePin(int cacheIndex, bool instant) {
            ref var cache = ref this.pinCachesPool.Get(cacheIndex);
            ref var pinSlot = ref this.pinsPool.Get(cache.PinIndex);

            this.OnPinHidden(pinSlot.Pin, ref cache, instant);
            pinSlot.Pin.Hide(instant);
        }

        /// <summary>
        /// Handler for a pin's OnVisibleFalse, subscribed whenever a pin is instantiated or
        /// post-loaded. It finds the slot by linear search, unbinds the pin, breaks both links and
        /// returns the slot to the free list; a cache whose data was unregistered meanwhile is
        /// released here, since UnregisterData kept it alive for the hiding pin.
        /// </summary>
        private void Pin_OnVisibleFalse(IPin source) {
            var pinIndex = this.pinsPool.IndexOfPinSlot(source);
            ref var pinSlot = ref this.pinsPool.Get(pinIndex);
            ref var cache = ref this.pinCachesPool.Get(pinSlot.CacheIndex);

            pinSlot.Pin.Unbind();

            cache.PinIndex = -1;
            if (cache.DataIndex < 0) {
                this.ReleasePinCache(pinSlot.CacheIndex);
            }

            pinSlot.CacheIndex = -1;

            this.pinsPool.Release(pinIndex);
        }

        #endregion

        #region Profiling

        /// <summary>
        /// Labels take the form UI|TypeName|Stage, one string per stage.
        /// </summary>
        private void InitializeSamples() {
            var type = this.GetType();
            var name = type.Name;

            this.refreshIfDirtySample = $"UI|{name}|RefreshIfDirty";
            this.refreshDataSample = $"UI|{name}|RefreshData";
            this.refreshPinCachesSample = $"UI|{name}|RefreshPinCaches";
            this.isDataRelevantSample = $"UI|{name}|RefreshPinCache|IsDataRelevant";
            this.preRenderSample = $"UI|{name}|PreRender";
            this.refreshPinsPositionSample = $"UI|{name}|RefreshPinsPosition";
            this.onRefreshPinsPositionSample = $"UI|{name}|OnRefreshPinsPosition";
            this.refreshPinsPositionCacheSample = $"UI|{name}|RefreshPinsPosition|Cache";
            this.refreshPinsPositionWorldPositionSample = $"UI|{name}|RefreshPinsPosition|WorldPosition";
            this.refreshPinsPositionScreenPositionSample = $"UI|{name}|RefreshPinsPosition|ScreenPosition";
            this.refreshPinsPositionVisibilitySample = $"UI|{name}|RefreshPinsPosition|Visibility";
            this.refreshPinsPositionPositionSample = $"UI|{name}|RefreshPinsPosition|Position";
            this.showPinSample = $"UI|{name}|ShowPin";
            this.hidePinSample = $"UI|{name}|HidePin";
            this.hideEndPinSample = $"UI|{name}|OnEndHidePin";
        }

        #endregion

        /// <summary>
        /// nextFreeIndex must start at -1; the default 0 would make the empty free list point at
        /// slot 0.
        /// </summary>
        protected PinsSubset() {
            this.pinsPool.Initialize();
        }

        #region Helpers

        protected int CurrentPinCacheCount => this.currentPinCacheIndices.Count;
        protected ref Vector2 PinWidthHeight => ref pinWidthHeight;
        protected IPinsWindow PinsWindow => this.pinsWindow;

        #endregion

        #region IPinsSubset implementation

        public bool Loaded => this.isLoaded;
        public virtual bool AlwaysActivated => true;
        public bool IsActivationPending => this.isActivationPending;
        public bool Activated => this.isActivated;
        public PinsSubsetConfigDefinition ConfigDefinition => this.configDefinition;
        public int ConfigIndex => this.configIndex;

        public bool IsHiddenByConfig => this.isHiddenByConfig;

        StaticString IPinsSubset.Name { get; set; }

        /// <summary>
        /// Loads the pin prefab asynchronously and stops with an error, leaving Loaded false, when
        /// it has no asset or no IPin component. Existing pins are then reattached and the pool is
        /// topped up to numberOfPreloadedPins; Reserve reads pinsWindow, so SetPinsWindow has to
        /// come first.
        /// </summary>
        public virtual IEnumerator DoPostLoad() {
            if (this.pinPrefabReference.Guid.IsNull) {
                Diagnostics.LogError($"PinsSubset '{this.GetType().Name}' has no PinPrefab");
                yield break;
            }

            yield return this.pinPrefabReference.DoLoadAsync();

            if (this.pinPrefabReference.Transform.GetComponent<IPin>() == null) {
                Diagnostics.LogError($"PinsSubset '{this.GetType().Name}' - Prefab has no component implementing IPin");
                yield break;
            }

            this.pinsPool.PostLoadAllPins(this);
            this.pinsPool.Reserve(this, this.numberOfPreloadedPins);
            this.isLoaded = true;
        }

        /// <summary>
        /// Detaches every pooled pin from this subset but keeps the instances, so a later
        /// DoPostLoad can reattach them through PostLoadAllPins. The config definition is dropped
        /// and must be set again with SetConfig.
        /// </summary>
        public virtual void PreUnload() {
            this.isLoaded = false;

            this.pinsPool.PreUnloadAllPins(this);

            this.configDefinition = null;
        }

        public virtual IEnumerator OnPresentationStarted() {
            yield break;
        }

        /// <summary>
        /// Releases every current cache and the pin slot it holds directly, without calling Hide or
        /// Unbind on the pins, then empties the current list.
        /// </summary>
        public virtual void OnPresentationShuttingDown() {
            var pinCount = this.currentPinCacheIndices.Count;
            for (var i = 0; i < pinCount; ++i) {
                var cacheIndex = this.currentPinCacheIndices.Data[i];
                ref var cache = ref this.pinCachesPool.Get(cacheIndex);
                if (cache.PinIndex >= 0) {
                    this.pinsPool.Get(cache.PinIndex).CacheIndex = -1;
                    this.pinsPool.Release(cache.PinIndex);

                    cache.PinIndex = -1;
                }

                cache.DataIndex = -1;
                cache.IsAllocated = false;
                this.pinCachesPool.Release(cacheIndex);
            }

            this.currentPinCacheIndices.Clear();
        }

        public virtual void OnCursorChange(Presentation.Cursor cursor) {
        }

        /// <summary>
        /// Makes the next RefreshIfDirty re-evaluate every allocated cache, not only those with
        /// Data dirty.
        /// </summary>
        public virtual void OnLocalEmpireChange(int localEmpireIndex) {
            this.dirty |= DirtyFlags.ForceDataRefresh;
        }

        /// <summary>
        /// Returns true only on the call that actually activates; a refusal from
        /// IsReadyForActivation records a pending activation instead. On success the config for the
        /// current camera layer is resolved and data, screen positions and pin positions are
        /// flagged, so the next RefreshIfDirty and OnPreRender rebuild everything.
        /// </summary>
        public bool TryActivate() {
            if (this.isActivated) {
                return false;
            }

            if (this.IsReadyForActivation() == false) {
                this.isActivationPending = true;
                return false;
            }

            this.isActivationPending = false;

            var cameraController = Presentation.Presentation.PresentationCameraController;
            this.RefreshConfigIndex(cameraController.CameraLayerName, cameraController.CameraLayerModifier.ID);
            this.RefreshHiddenByConfig();

            this.dirty |= DirtyFlags.Data | DirtyFlags.ForceScreenPositions | DirtyFlags.ForcePinPositions;
            this.isActivated = true;

            this.OnActivated();

            return true;
        }


        /// <summary>
        /// Does nothing unless the subset is active or pending. Clearing the dirty flags means no
        /// pass runs until something dirties the subset again.
        /// </summary>
        public void Deactivate() {
            if (this.isActivationPending == false && this.isActivated == false) {
                return;
            }

            this.OnDeactivated();

            this.isActivationPending = false;
            this.isActivated = false;
            this.configIndex = -1;
            this.dirty = DirtyFlags.None;

            // hide remaining pins

            for (var i = this.currentPinCacheIndices.Count - 1; i >= 0; --i) {
                // Walking from the end keeps the entries still to visit in place if hiding
                // releases a cache and removes it from the list.
                var cacheIndex = this.currentPinCacheIndices.Data[i];
                var pinIndex = this.pinCachesPool.Get(cacheIndex).PinIndex;
                if (pinIndex >= 0) {
                    this.HidePin(cacheIndex, instant: true);
                }
            }
        }

        public void UpdateActivation(bool value) {
            if (value) {
                this.TryActivate();
                return;
            }

            this.Deactivate();
        }

        /// <summary>
        /// Acts only when the camera layer maps to a different config index; visibilities are
        /// flagged only when the hidden state flips, e.g. going from a config with Hide false to no
        /// matching config hides the subset.
        /// </summary>
        public void OnCameraLayerChanged(CameraLayerNames.Enum cameraLayerName,
            PresentationCameraController.CameraModifierID cameraLayerModifier) {
            if (this.RefreshConfigIndex(cameraLayerName, cameraLayerModifier)) {
                this.OnPinsConfigChanged();

                if (this.RefreshHiddenByConfig()) {
                    this.dirty |= DirtyFlags.Visibilities;
                }
            }
        }

        /// <summary>
        /// Returns default when there is no definition or no matching config, and the as cast also
        /// yields null when the stored config is not a TConfig.
        /// </summary>
        public TConfig GetPinsConfig<TConfig>()
            where TConfig : PinsConfig {
            if (this.configDefinition == null) {
                Diagnostics.LogWarning($"PinsSubset '{this.GetType().Name}' has no PinsSubsetConfigDefinition");
                return default;
            }

            if (this.configIndex < 0) {
                Diagnostics.LogWarning($"PinsSubset '{this.configDefinition.Name}' has currently no valid Configuration.");
                return default;
            }

            return this.configDefinition.Configs[this.configIndex] as TConfig;
        }

        void IPinsSubset.SetPinsWindow(IPinsWindow pinsWindow) {
            this.pinsWindow = pinsWindow;
        }

        void IPinsSubset.SetConfig(PinsSubsetConfigDefinition pinsSubsetConfigDefinition) {
            this.configDefinition = pinsSubsetConfigDefinition;
        }

        /// <summary>
        /// The data stage runs when Data or ForceDataRefresh is set: the derived RefreshData first,
        /// then cache relevance, after which both flags are cleared. OnRefreshed is called on every
        /// call, dirty or not.
        /// </summary>
        void IPinsSubset.RefreshIfDirty() {
            if ((this.dirty & DirtyFlags.Update) != 0) {
                this.RefreshData();
                this.RefreshPinCachesData();

                this.dirty &= ~(DirtyFlags.ForceDataRefresh | DirtyFlags.Data);
            }

            this.OnRefreshed();
        }

        /// <summary>
        /// A moving camera always triggers a position pass; otherwise any PreRender flag does, and
        /// all PreRender flags are cleared afterwards.
        /// </summary>
        void IPinsSubset.OnPreRender(Camera camera, bool hasCameraMoved) {
            if (hasCameraMoved || (this.dirty & DirtyFlags.PreRender) != 0) {
                this.RefreshPinsPosition(camera, hasCameraMoved);

                this.dirty &= ~DirtyFlags.PreRender;
            }
        }

        void IPinsSubset.OnVisibilityDataChanged() {
            this.DirtyfyForceData();
        }

        #endregion

        #region Specialization API

        /// <summary>
        /// Update groups the flags handled by RefreshIfDirty, PreRender those handled by
        /// OnPreRender.
        /// </summary>
        [Flags]
        protected enum DirtyFlags {
            None = 0,
            Data = 1 << 0,
            ForceDataRefresh = 1 << 2,
            Update = Data | ForceDataRefresh,
            Positions = 1 << 3,
            Visibilities = 1 << 4,
            ForceWorldPositions = 1 << 5,
            ForceScreenPositions = 1 << 6,
            ForcePinPositions = 1 << 7,
            PreRender = Positions | Visibilities | ForceWorldPositions | ForceScreenPositions | ForcePinPositions
        }

        /// <summary>
        /// Default placement puts the pin at the cached screen position; overrides also receive the
        /// world position and camera.
        /// </summary>
        protected virtual void SetPinPosition(IPin pin, int dataIndex, ref Vector3 worldPosition,
            ref Vector2 screenPosition, Camera camera) {
            pin.UITransform.Position2D = screenPosition;
        }

        protected virtual void PostLoadPin(IPin pin) {
        }

        protected virtual void PreUnloadPin(IPin pin) {
        }

        protected virtual void OnPinShown(IPin pin, ref PinCache cache, bool instant) {
        }

        protected virtual void OnPinHidden(IPin pin, ref PinCache cache, bool instant) {
        }

        protected virtual void OnPinDataRefreshed(IPin pin, ref PinCache cache) {
        }

        /// <summary>
        /// Returning false defers activation: TryActivate records it as pending and returns false.
        /// </summary>
        protected virtual bool IsReadyForActivation() {
            return true;
        }

        protected virtual void OnActivated() {
        }

        protected virtual void OnDeactivated() {
        }

        protected virtual void OnRefreshed() {
        }

        protected virtual void OnPinsPositionRefresh(Camera camera, bool hasCameraMoved) {
        }

        protected virtual void OnPinsConfigChanged() {
        }

        protected ref PinCache GetPinCache(int cacheIndex) {
            return ref this.pinCachesPool.Get(cacheIndex);
        }

        protected int GetPinCacheIndex(int index) {
            return this.currentPinCacheIndices.Data[index];
        }

        protected IPin GetPin(int pinIndex) {
            return this.pinsPool.Get(pinIndex).Pin;
        }

        protected void DirtyfyData() {
            this.dirty |= DirtyFlags.Data;
        }

        protected void DirtyfyForceData() {
            this.dirty |= DirtyFlags.ForceDataRefresh;
        }

        protected void SetDirty(DirtyFlags flags) {
            this.dirty |= flags;
        }

        /// <summary>
        /// Creates a cache for a derived-class data index and returns the cache index to pass later
        /// to UnregisterData. The cache is marked for a data and world-position pass, done on the
        /// next RefreshIfDirty that finds Data or ForceDataRefresh set.
        /// </summary>
        protected int RegisterData(int dataIndex) {
            var pinCacheId = this.GetOrCreatePinCache();
            ref var pinCache = ref this.pinCachesPool.Get(pinCacheId);
            pinCache.DataIndex = dataIndex;
            pinCache.Dirty = PinCache.DirtyFlags.Data | PinCache.DirtyFlags.WorldPositions;

            return pinCacheId;
        }

        /// <summary>
        /// With a pin still bound the cache survives with DataIndex -1 and Data dirty, so the next
        /// data pass flags it irrelevant, the pre-render pass hides the pin, and Pin_OnVisibleFalse
        /// finally releases the cache.
        /// </summary>
        protected void UnregisterData(int cacheIndex) {
            ref var cache = ref this.pinCachesPool.Get(cacheIndex);
            cache.DataIndex = -1;
            if (cache.PinIndex < 0) {
                this.ReleasePinCache(cacheIndex);
            } else {
                cache.Dirty = PinCache.DirtyFlags.Data;
            }
        }

        #endregion

        #region Cache update

        /// <summary>
        /// Walks every pool slot by index, skipping unallocated ones, and handles only caches with
        /// Data dirty unless a forced refresh was requested. Relevance is stored as the
        /// IrrelevantData display failure; a cache without data is marked irrelevant and has all
        /// its dirty flags cleared. Bound pins get their data refreshed, and any pending pre-render
        /// work on a cache raises the subset's Positions and Visibilities flags so OnPreRender
        /// runs.
        /// </summary>
        private void RefreshPinCachesData() {
            var forceData = (this.dirty & DirtyFlags.ForceDataRefresh) != 0;

            var pinCachesCount = this.pinCachesPool.Count;
            for (var i = 0; i < pinCachesCount; ++i) {
                ref var pinCache = ref this.pinCachesPool.Get(i);
                if (pinCache.IsAllocated == false) {
                    continue;
                }

                if (forceData == false && (pinCache.Dirty & PinCache.DirtyFlags.Data) == 0) {
                    continue;
                }

                var oldDisplayFailure = pinCache.DisplayFailure;
                if (pinCache.DataIndex < 0) {
                    pinCache.DisplayFailure = PinCache.DisplayFailures.IrrelevantData;
                    pinCache.Dirty = PinCache.DirtyFlags.None;
                } else if (this.IsDataRelevant(pinCache.DataIndex)) {
                    pinCache.DisplayFailure &= ~PinCache.DisplayFailures.IrrelevantData;
                } else {
                    pinCache.DisplayFailure |= PinCache.DisplayFailures.IrrelevantData;
                }

                if (pinCache.PinIndex >= 0) {
                    ref var pinSlot = ref this.pinsPool.Get(pinCache.PinIndex);
                    pinSlot.Pin.RefreshData(ref pinCache, this);
                    this.OnPinDataRefreshed(pinSlot.Pin, ref pinCache);
                }

                // A cache that turns relevant had IrrelevantData before and not now, so
                // wasRelevant is false, mustBeRelevant true, and its world and screen positions
                // are recomputed.
                var wasRelevant = (oldDisplayFailure & PinCache.DisplayFailures.IrrelevantData) == 0;
                var mustBeRelevant = (pinCache.DisplayFailure & PinCache.DisplayFailures.IrrelevantData) == 0;
                if (wasRelevant != mustBeRelevant) {
                    pinCache.Dirty |= PinCache.DirtyFlags.WorldPositions | PinCache.DirtyFlags.ScreenPosition;
                }

                if ((pinCache.Dirty & PinCache.DirtyFlags.PreRenderPass) != 0) {
                    this.dirty |= DirtyFlags.Positions | DirtyFlags.Visibilities;
                }

                pinCache.Dirty &= ~PinCache.DirtyFlags.Data;
            }
        }

        #endregion

        #region PreRender

        /// <summary>
        /// Runs each allocated cache through three stages: world position, screen position with the
        /// offscreen test, then show or hide and pin placement. A moving camera or the matching
        /// Force flag makes a stage run for all caches; otherwise only where the cache's own flag
        /// is set, and a position counts as moved only when its squared change exceeds
        /// float.Epsilon. A stage marks the next one dirty when its value moved and clears its own
        /// flag even if skipped.
        /// </summary>
        private void RefreshPinsPosition(Camera camera, bool hasCameraMoved) {
            var invalidateWorldPositions = (this.dirty & DirtyFlags.ForceWorldPositions) != 0 | hasCameraMoved;
            var invalidateScreenPositions = (this.dirty & DirtyFlags.ForceScreenPositions) != 0 | hasCameraMoved;
            var changeVisibility = (this.dirty & DirtyFlags.ForcePinPositions) != 0 | hasCameraMoved;

            var pinCachesCount = this.pinCachesPool.Count;
            for (var cacheIndex = 0; cacheIndex < pinCachesCount; ++cacheIndex) {
                ref var cache = ref this.pinCachesPool.Get(cacheIndex);
                if (cache.IsAllocated == false) {
                    continue;
                }

                var isDataBound = cache.DataIndex >= 0;
                var isPinBound = cache.PinIndex >= 0;

                // World positions are computed only for caches with data that either show a pin or
                // are currently relevant; irrelevant caches without a pin keep their old position.
                if (isDataBound && (isPinBound || (cache.DisplayFailure & PinCache.DisplayFailures.IrrelevantData) == 0)) {
                    if (invalidateWorldPositions || (cache.Dirty & PinCache.DirtyFlags.WorldPositions) != 0) {
                        var worldPosition = this.ComputeWorldPosition(cache.DataIndex);

                        var moved = true;
                        // When screen positions are forced anyway, moved stays true and the
                        // comparison is skipped.
                        if (invalidateScreenPositions == false) {
                            moved = (cache.LastWorldPosition - worldPosition).sqrMagnitude > float.Epsilon;
                        }

                        if (moved) {
                            cache.LastWorldPosition = worldPosition;

                            if (cache.PinIndex >= 0) {
                                ref var pinSlot = ref this.pinsPool.Get(cache.PinIndex);
                                var lineIndex = this.ComputeLineIndex(cache.DataIndex);
                                // A new world position can belong to another line, so the pin is
                                // reparented under that line's root when it differs.
                                var root = this.pinsWindow.GetPinsRoot(lineIndex);

                                if (root != pinSlot.Pin.UITransform.Parent) {
                                    pinSlot.Pin.UITransform.transform.SetParent(root.transform);
                                }
                            }

                            cache.Dirty |= PinCache.DirtyFlags.ScreenPosition;
                        }
                    }
                }

                cache.Dirty &= ~PinCache.DirtyFlags.WorldPositions;

                if (isPinBound || (cache.DisplayFailure & PinCache.DisplayFailures.IrrelevantData) == 0) {
                    if (invalidateScreenPositions || (cache.Dirty & PinCache.DirtyFlags.ScreenPosition) != 0) {
                        var screenPosition = PositioningUtils.ComputeScreenPosition(ref cache.LastWorldPosition, camera);

                        var moved = true;
                        if (changeVisibility == false) {
                            moved = (cache.LastScreenPosition - screenPosition).sqrMagnitude > float.Epsilon;
                        }

                        if (moved) {
                            cache.LastScreenPosition = screenPosition;

                            cache.DisplayFailure &= ~PinCache.DisplayFailures.OffscreenPosition;
                            // The offscreen failure is recomputed on every move, so a pin coming
                            // back onto the screen loses it.
                            if (PositioningUtils.IsInsideScreen(ref screenPosition) == false) {
                                cache.DisplayFailure |= PinCache.DisplayFailures.OffscreenPosition;
                            }

                            cache.Dirty |= PinCache.DirtyFlags.PinPosition;
                        }
                    }
                }

                cache.Dirty &= ~PinCache.DirtyFlags.ScreenPosition;

                var isPinShown = cache.PinIndex >= 0;
                // A pin is wanted only when the config does not hide the subset, the cache has
                // data, and no display failure, irrelevant or offscreen, is set.
                var mustBeShown = this.isHiddenByConfig == false && isDataBound && cache.DisplayFailure == 0;
                if (isPinShown) {
                    if (mustBeShown == false) {
                        this.HidePin(cacheIndex, false);
                    }
                } else if (mustBeShown) {
                    this.ShowPin(cacheIndex, false);
                    // changeVisibility stays true for the rest of this pass, so the new pin and
                    // every later bound pin in the loop are placed, and later screen comparisons
                    // are skipped.
                    changeVisibility = true;
                }

                if (cache.PinIndex >= 0) {
                    if (changeVisibility || (cache.Dirty & PinCache.DirtyFlags.PinPosition) != 0) {
                        ref var pinSlot = ref this.pinsPool.Get(cache.PinIndex);
                        this.SetPinPosition(pinSlot.Pin, cache.DataIndex, ref cache.LastWorldPosition,
                            ref cache.LastScreenPosition, camera);
                    }
                }

                cache.Dirty &= ~PinCache.DirtyFlags.PinPosition;
            }

            // Called after every cache has been processed.
            this.OnPinsPositionRefresh(camera, hasCameraMoved);
        }

        #endregion

        /// <summary>
        /// Takes a cache from the pool, records it as current and marks it allocated so the refresh
        /// loops stop skipping it.
        /// </summary>
        private int GetOrCreatePinCache() {
            var index = this.pinCachesPool.GetOrCreate(false);
            this.currentPinCacheIndices.Add(index);

            ref var cache = ref this.pinCachesPool.Get(index);
            cache.IsAllocated = true;

            return index;
        }

        /// <summary>
        /// Resets the cache to PinCache.Clear before returning it, and removes it from the current
        /// list with a linear search.
        /// </summary>
        private void ReleasePinCache(int cacheIndex) {
            this.pinCachesPool.Get(cacheIndex) = PinCache.Clear;

            var index = this.currentPinCacheIndices.IndexOf(cacheIndex);
            this.currentPinCacheIndices.RemoveAt(index);

            this.pinCachesPool.Release(cacheIndex);
        }

        /// <summary>
        /// Returns true only when the resolved index differs from the stored one; without a config
        /// definition it logs an error, leaves the index unchanged and returns false.
        /// </summary>
        private bool RefreshConfigIndex(CameraLayerNames.Enum cameraLayerName,
            PresentationCameraController.CameraModifierID cameraLayerModifier) {
            if (this.configDefinition == null) {
                Diagnostics.LogError($"PinsSubset '{((IPinsSubset) this).Name}' has no PinsSubsetConfigDefinition");
                return false;
            }

            var configIndex = Cyrotor.Mercury.UI.PinsWindow.FindConfigIndex(this.configDefinition, cameraLayerName, cameraLayerModifier);

            var notChanged = this.configIndex == configIndex;
            this.configIndex = configIndex;
            return notChanged == false;
        }

        /// <summary>
        /// With no matching config the subset is hidden; otherwise the config's Hide flag decides.
        /// Returns whether the hidden state flipped.
        /// </summary>
        private bool RefreshHiddenByConfig() {
            var hide = true;
            if (this.configIndex >= 0) {
                var config = this.configDefinition.Configs[this.configIndex];
                hide = config.Hide;
            }

            var changed = hide != this.isHiddenByConfig;
            this.isHiddenByConfig = hide;
            return changed;
        }

        #region Nested types

        /// <summary>
        /// Links a pooled pin to the cache that uses it; CacheIndex is -1 while the pin is free.
        /// </summary>
        private struct PinSlot {
            public readonly IPin Pin;
            public int CacheIndex;

            public PinSlot(IPin pin, int lineIndex) {
                this.Pin = pin;
                this.CacheIndex = -1;
            }
        }

        /// <summary>
        /// Pins live in a growable list and free slots form a singly linked list threaded through
        /// Slot.NextFreeIndex, with nextFreeIndex as head and -1 as end. Released slots are pushed
        /// at the head, so the most recently freed pin is reused first unless PickFreeSlot finds
        /// one under the wanted root.
        /// </summary>
        private struct PinsPool {
            private struct Slot {
                public PinSlot PinSlot;
                public int NextFreeIndex;
            }

            private PerformanceList<Slot> slotsPool;
            private int nextFreeIndex;

            public int Count => this.slotsPool.Count;

            public void Initialize() {
                this.nextFreeIndex = -1;
            }

            public ref PinSlot Get(int index) {
                return ref this.slotsPool.Data[index].PinSlot;
            }

            public int IndexOfPinSlot(IPin pin) {
                var pinCount = this.slotsPool.Count;
                for (var i = 0; i < pinCount; ++i) {
                    if (this.slotsPool.Data[i].PinSlot.Pin == pin) {
                        return i;
                    }
                }

                return -1;
            }

            public void PostLoadAllPins(PinsSubset pinsSubset) {
                var pinCount = this.slotsPool.Count;
                for (var i = 0; i < pinCount; ++i) {
                    ref var pp = ref this.slotsPool.Data[i];
                    var pin = pp.PinSlot.Pin;

                    pin.OnVisibleFalse += pinsSubset.Pin_OnVisibleFalse;
                    pinsSubset.PostLoadPin(pin);
                }
            }

            public void PreUnloadAllPins(PinsSubset pinsSubset) {
                var pinCount = this.slotsPool.Count;
                for (var i = 0; i < pinCount; ++i) {
                    ref var pp = ref this.slotsPool.Data[i];
                    var pin = pp.PinSlot.Pin;

                    pinsSubset.PreUnloadPin(pin);
                    pin.OnVisibleFalse -= pinsSubset.Pin_OnVisibleFalse;
                }
            }

            /// <summary>
            /// Each new slot is pushed as free-list head: reserving 3 from empty gives slot 0 → -1,
            /// slot 1 → 0, slot 2 → 1, head 2. Each pin is parented under the root the window gives
            /// for its pre-allocation row.
            /// </summary>
            public void Reserve(PinsSubset pinsSubset, int capacity) {
                if (this.slotsPool.Count >= capacity) {
                    return;
                }

                var prefab = pinsSubset.pinPrefabReference.Transform;

                for (var i = this.slotsPool.Count; i < capacity; ++i) {
                    var lineIndex = pinsSubset.pinsWindow.GetRowIndexForPreAllocation(i);
                    var root = pinsSubset.pinsWindow.GetPinsRoot(lineIndex);
                    var pin = Instantiate(pinsSubset, root);

                    this.slotsPool.Add(new Slot {
                        PinSlot = new PinSlot(pin, lineIndex),
                        NextFreeIndex = this.nextFreeIndex
                    });
                    this.nextFreeIndex = this.slotsPool.Count - 1;
                }
            }

            /// <summary>
            /// Reuses a free slot when there is one, otherwise appends a new pin that is not put on
            /// the free list. Either way the pin ends up under the root of lineIndex.
            /// </summary>
            public int GetOrCreate(PinsSubset pinsSubset, int lineIndex) {
                var slotIndex = -1;
                var root = pinsSubset.pinsWindow.GetPinsRoot(lineIndex);

                if (this.nextFreeIndex >= 0) {
                    slotIndex = this.PickFreeSlot(root);
                    this.slotsPool.Data[slotIndex].NextFreeIndex = -1;
                } else {
                    var pin = Instantiate(pinsSubset, root);
                    slotIndex = this.slotsPool.Count;
                    this.slotsPool.Add(new Slot {
                        PinSlot = new PinSlot(pin, lineIndex),
                        NextFreeIndex = -1
                    });
                }

                ref var pp = ref this.slotsPool.Data[slotIndex];
                if (pp.PinSlot.Pin.UITransform.Parent != root) {
                    pp.PinSlot.Pin.UITransform.transform.SetParent(root.transform);
                }

                return slotIndex;
            }

            public void Release(int pinSlotIndex) {
                this.slotsPool.Data[pinSlotIndex].NextFreeIndex = this.nextFreeIndex;
                this.nextFreeIndex = pinSlotIndex;
            }

            /// <summary>
            /// Scans the free list for a pin already under root so it needs no reparenting,
            /// remembering its predecessor so it can be unlinked from the middle: with head 2 → 1 →
            /// 0 and slot 1 under root, slot 2 is pointed at 0. A head pick, including the
            /// fallback, has no predecessor and moves the head instead.
            /// </summary>
            private int PickFreeSlot(UITransform root) {
                var pickedIndex = -1;
                var pickedPreviousFreeSlot = -1;
                var previousFreeIndex = -1;
                var freeIndex = this.nextFreeIndex;
                while (freeIndex >= 0) {
                    ref var pp = ref this.slotsPool.Data[freeIndex];
                    if (pp.PinSlot.Pin.UITransform.Parent == root) {
                        pickedIndex = freeIndex;
                        pickedPreviousFreeSlot = previousFreeIndex;
                        break;
                    }

                    previousFreeIndex = freeIndex;
                    freeIndex = pp.NextFreeIndex;
                }

                if (pickedIndex < 0) {
                    //if there is no free slot for that line, the first free slot is picked
                    pickedIndex = this.nextFreeIndex;
                }

                ref var slot = ref this.slotsPool.Data[pickedIndex];
                if (pickedPreviousFreeSlot >= 0) {
                    this.slotsPool.Data[pickedPreviousFreeSlot].NextFreeIndex = slot.NextFreeIndex;
                } else {
                    this.nextFreeIndex = slot.NextFreeIndex;
                }

                return pickedIndex;
            }

            /// <summary>
            /// Creates a pin as a child of root, records the subset's pin size from it if none was
            /// captured yet, and attaches it to the subset the same way PostLoadAllPins does.
            /// </summary>
            private IPin Instantiate(PinsSubset pinsSubset, UITransform root) {
                var instance = root.InstantiateChild(pinsSubset.pinPrefabReference.Value.transform);
                var pin = instance.GetComponent<IPin>();
                pin.LoadIfNecessary();

                if (pinsSubset.pinWidthHeight == Vector2.zero) {
                    pinsSubset.pinWidthHeight = pin.UITransform.WidthHeight;
                }

                pin.OnVisibleFalse += pinsSubset.Pin_OnVisibleFalse;
                pinsSubset.PostLoadPin(pin);
                return pin;
            }
        }

        #endregion
    }
}
