/*
 * Keeps the map visual of one collectible in step with simulation data. The static factory builds
 * the entity from a CollectibleInfo, and UpdateFromCollectibleInfo applies later changes. Both end
 * in UpdateLevelBuild, which asks CollectibleVisibilityHelper whether the collectible shows and
 * then either fills three level build channels through SetGuids or clears them. The cached
 * isEnabled flag records the last answer, so UpdateVisibility, run on the visibility and battle
 * report events subscribed in Start, only touches channels when that answer flips. A local release
 * plays a death visual on one layer when the collectible is shown, then destroys the GameObject
 * two frames later.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.WorldGenerator;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationCollectible: PresentationEntityLevelBuild
    {

        public static Cyrotor.StaticString GodRayLevelBuildName = new Cyrotor.StaticString("CollectibleGodRay");
        
        /// Database asset references name
        public static Cyrotor.StaticString Layer0AssetReferenceDatabaseName = new Cyrotor.StaticString("*/Collectible/Layer0");
        public static Cyrotor.StaticString Layer1AssetReferenceDatabaseName = new Cyrotor.StaticString("*/Collectible/Layer1");
        public static Cyrotor.StaticString Layer2AssetReferenceDatabaseName = new Cyrotor.StaticString("*/Collectible/Layer2");
        #region Inspectors
        /// <summary>
        /// Static, so the inspector fold state is shared by every collectible entity.
        /// </summary>
        static bool showPresentationDistrictValues = false;
        [System.NonSerialized] 
        StaticString collectibleDefinitionName;
        [System.NonSerialized] 
        StaticString collectibleVisualAffinityName;
        [System.NonSerialized] 
        StaticString collectibleCategoryName;
        /// <summary>
        /// True when the local empire has detected this collectible; it is passed to the visibility
        /// check, where it lets the collectible show on detected but unseen tiles.
        /// </summary>
        [System.NonSerialized]
        bool isDetected;
        /// <summary>
        /// Result of the last visibility check. UpdateVisibility compares against it so it only
        /// acts on a change, and Release reads it to decide whether the death visual plays.
        /// </summary>
        bool isEnabled;

        override public void OnInspectorGUI()
        {
            base.OnInspectorGUI();
            if (TitleOnGUI("PresentationCollectible", ref showPresentationDistrictValues))
            {
                GUILayout.Label(string.Format("   CollectibleDefinitionName : {0}", this.collectibleDefinitionName.ToString()));
                GUILayout.Label(string.Format("   CollectibleVisualAffinityName : {0}", this.collectibleVisualAffinityName.ToString()));
                GUILayout.Label(string.Format("   CollectibleCategoryName : {0}", this.collectibleCategoryName.ToString()));
                GUILayout.Label(string.Format("   isDetected : {0}", (this.isDetected ? "true" : "false")));
                GUILayout.Label(string.Format("   isEnabled : {0}", (this.isEnabled ? "true" : "false")));
            }
        }
        #endregion
        /// <summary>
        /// Order matters: the definition names must be cached before UpdateLevelBuild builds
        /// requests from them. isDetected and the position must also be set before that call, since
        /// the visibility check reads both.
        /// </summary>
        static public PresentationCollectible CreatePresentationCollectible(ref CollectibleInfo collectibleInfo, Transform entityFactoryTransform, bool isDetected)
        {
            var presentationDistrict = AssetReferenceRepositoryRequestHelper.InstanciateEntity<PresentationCollectible>(PresentationEntityLevelBuildEnums.EntityType.Collectible, entityFactoryTransform);
        
            presentationDistrict.SimulationEntityGuid = collectibleInfo.SimulationEntityGUID;
            presentationDistrict.RandomSeed = collectibleInfo.PoolAllocationIndex;
            presentationDistrict.SetCollectibleDefinition(collectibleInfo.CollectibleDefinitionName);
            
            presentationDistrict.isDetected = isDetected;
            
            presentationDistrict.UpdatePosition(new WorldPosition(collectibleInfo.TileIndex));
            // Spawn is the event played if the collectible shows at once; a hidden one gets its
            // channels cleared instead.
            presentationDistrict.UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum.Spawn);
            return presentationDistrict;
        }

        #region Updates
        public void UpdateFromCollectibleInfo(ref CollectibleInfo collectibleInfo, bool isDetected)
        {
            // Each change is detected against the cached state before any of it is overwritten
            // below.
            bool hasDefChange = this.collectibleDefinitionName != collectibleInfo.CollectibleDefinitionName;
            bool hasPositionChange = !(this.WorldPosition.ToTileIndex() == collectibleInfo.TileIndex);
            bool hasDetectionChange = !(this.isDetected == isDetected);

            if (hasDefChange 
                || hasPositionChange 
                || hasDetectionChange)
            {
                // Event choice, by priority: a new definition plays Update, otherwise a change in
                // detection plays HasBeenRevealed, and a move alone plays Idle. For example, a
                // collectible that both moved and became detected plays HasBeenRevealed.
                HgFxAnchorComponent.EventNameEnum eventName = HgFxAnchorComponent.EventNameEnum.Idle;
                if (hasDefChange)
                    eventName = HgFxAnchorComponent.EventNameEnum.Update;
                else if (hasDetectionChange)
                    eventName = HgFxAnchorComponent.EventNameEnum.HasBeenRevealed;

                // All state is rewritten, even the unchanged parts, so UpdateLevelBuild sees the
                // latest definition, detection and tile.
                this.SetCollectibleDefinition(collectibleInfo.CollectibleDefinitionName);
                
                this.isDetected = isDetected;
                this.UpdatePosition(new WorldPosition(collectibleInfo.TileIndex));
                
                this.UpdateLevelBuild(eventName);
            }
        }
        #endregion
        #region PresentationEntity overrides
        public override void GetCursorInfo(out int priority, out bool hoverable)
        {
            priority = PresentationEntity.PriorityCollectible;
            hoverable = true;
        }
        
        #endregion
        #region Elements
        public void SetCollectibleDefinition(StaticString collectibleDefinitionName)
        {
            // Looks the definition up by name and caches its visual affinity and category names,
            // which SetGuids and Release pass as request criteria.
            CollectibleDefinition collectibleDefinition = Databases.GetDatabase<CollectibleDefinition>(false).GetValue(collectibleDefinitionName);
            
            this.collectibleDefinitionName = collectibleDefinitionName;
            this.collectibleVisualAffinityName = collectibleDefinition.VisualAffinityReference.ElementName;
            this.collectibleCategoryName = collectibleDefinition.Category.ElementName;
        }

        #endregion
        #region Engine methods
        #region APIs
        public override void Release(ReleasePolicy policy)
        {
            // Only a local release gets the delayed teardown; every other policy goes to the base
            // implementation.
            if(policy == ReleasePolicy.LocalOnly)
            {
                // A hidden collectible already has its channels cleared, so it goes straight to
                // destruction.
                if(isEnabled)
                {
                    // Layers 0 and 1 are cleared while layer 2 is refilled from its own database
                    // with the Death event, so only that layer plays the disappearance.
                    presentationLevelBuildComponent.ClearChannel((int)ChannelEnum.Layer0);
                    presentationLevelBuildComponent.ClearChannel((int)ChannelEnum.Layer1);

                    AssetReferenceRepositoryRequest assetReferenceRequest = AssetReferenceRepositoryRequest.Create(ref Layer2AssetReferenceDatabaseName);
                    assetReferenceRequest.EntityType = PresentationEntityLevelBuildEnums.EntityType.Collectible;
                    assetReferenceRequest.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.CollectibleVisualAffinityReference, ref this.collectibleVisualAffinityName);
                    assetReferenceRequest.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.CollectibleCategoryReference, ref this.collectibleCategoryName);
                    assetReferenceRequest.EventName = HgFxAnchorComponent.EventNameEnum.Death; 

                    presentationLevelBuildComponent.SetChannel((int)ChannelEnum.Layer2, ref assetReferenceRequest, HgFxAnchorComponent.RenderModeEnum.Single);
                }
                // Destruction waits for the coroutine instead of happening here, so the entity
                // stays alive for the rest of this frame and the next.
                StartCoroutine(DoWaitTwoFramesThenDestroyGameObject());
            }
            else
            {
                base.Release(policy);
            }
        }
        #endregion
        #region Helpers
        public override void UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum eventName)
        {
            base.UpdateLevelBuild(eventName);
                        
            // Visibility is evaluated after the base update so the tile index from the latest
            // UpdatePosition is used. A shown collectible plays the event that was passed in.
            this.isEnabled = CollectibleVisibilityHelper.IsCollectibleVisibleAt(this.TileIndex, this.isDetected);
            if(this.isEnabled)
            {
                SetGuids(eventName);
            }
            else
            {
                ClearChannels();
            }
        }

        public void UpdateVisibility()
        {
            // Repeats the check UpdateLevelBuild makes, but only changes channels when the result
            // differs from the cached one. A newly shown collectible plays HasBeenRevealed rather
            // than any earlier event.
            bool isEnabled = CollectibleVisibilityHelper.IsCollectibleVisibleAt(this.TileIndex, this.isDetected);
            if (isEnabled != this.isEnabled)
            {
                this.isEnabled = isEnabled;

                if (this.isEnabled)
                {
                    this.SetGuids(HgFxAnchorComponent.EventNameEnum.HasBeenRevealed);
                }
                else
                {
                    this.ClearChannels();
                }
            }
        }

        protected override IEnumerator Start()
        {
            // The base start finishes first. The handlers are then attached to whichever of the
            // two controllers exists, and OnDestroy detaches them under the same null checks.
            yield return base.Start();
            
            if (Presentation.PresentationVisibilityController != null)
                Presentation.PresentationVisibilityController.PresentationCollectibleVisibilityDataChanged += UpdateVisibility;

            if(Presentation.PresentationBattleReportController != null)
                Presentation.PresentationBattleReportController.BattlesCollectionChanged += UpdateVisibility;
        }
        
        protected override void OnDestroy()
        {
            if (Presentation.PresentationVisibilityController != null)
                Presentation.PresentationVisibilityController.PresentationCollectibleVisibilityDataChanged -= UpdateVisibility;

            if(Presentation.PresentationBattleReportController != null)
                Presentation.PresentationBattleReportController.BattlesCollectionChanged -= UpdateVisibility;
            
            base.OnDestroy();
        }
        
        void SetGuids(HgFxAnchorComponent.EventNameEnum eventName)
        {
            // One request is built once and reused for all three channels. Only its database name
            // changes between calls, so the criteria and event are the same on every layer.
            AssetReferenceRepositoryRequest assetReferenceRequest = AssetReferenceRepositoryRequest.Create(ref Layer0AssetReferenceDatabaseName);
            assetReferenceRequest.EntityType = PresentationEntityLevelBuildEnums.EntityType.Collectible;
            assetReferenceRequest.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.CollectibleVisualAffinityReference, ref this.collectibleVisualAffinityName);
            assetReferenceRequest.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.CollectibleCategoryReference, ref this.collectibleCategoryName);
            assetReferenceRequest.EventName = eventName;

            presentationLevelBuildComponent.SetChannel((int)ChannelEnum.Layer0, ref assetReferenceRequest, HgFxAnchorComponent.RenderModeEnum.Single);

            assetReferenceRequest.DatabaseName = Layer1AssetReferenceDatabaseName;
            presentationLevelBuildComponent.SetChannel((int)ChannelEnum.Layer1, ref assetReferenceRequest, HgFxAnchorComponent.RenderModeEnum.Single);

            assetReferenceRequest.DatabaseName = Layer2AssetReferenceDatabaseName;
            presentationLevelBuildComponent.SetChannel((int)ChannelEnum.Layer2, ref assetReferenceRequest, HgFxAnchorComponent.RenderModeEnum.Single);
        }

        void ClearChannels()
        {
            presentationLevelBuildComponent.ClearChannel((int)ChannelEnum.Layer0);
            presentationLevelBuildComponent.ClearChannel((int)ChannelEnum.Layer1);
            presentationLevelBuildComponent.ClearChannel((int)ChannelEnum.Layer2);
        }
        
        IEnumerator DoWaitTwoFramesThenDestroyGameObject()
        {
            // The first yield resumes at the end of the current frame and the second at the end of
            // the next, so two frames end before Destroy runs.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            UnityEngine.GameObject.Destroy(this.gameObject);
        }

        #endregion
        #endregion


    }

    /// <summary>
    /// Tells whether a collectible shows on the map for the local empire, from the presentation's
    /// fog of war.
    /// </summary>
    public static class CollectibleVisibilityHelper
    {
        /// <summary>
        /// A collectible shows on a tile the local empire sees; one the local empire has detected
        /// also shows on a tile within its detection. Before the visibility controller exists only
        /// detected collectibles show.
        /// </summary>
        public static bool IsCollectibleVisibleAt(int tileIndex, bool detected)
        {
            PresentationVisibilityController visibilityController = Presentation.PresentationVisibilityController;
            // Without a controller there is no fog data, so detection alone decides.
            if (visibilityController == null)
            {
                return detected;
            }

            // A seen tile shows any collectible, detected or not.
            if (visibilityController.IsTileVisible(tileIndex))
            {
                return true;
            }

            // For example, an unseen tile inside detection range shows the collectible only if
            // detected is true; an undetected collectible there stays hidden.
            return detected && visibilityController.IsTileDetected(tileIndex);
        }
    }
}
