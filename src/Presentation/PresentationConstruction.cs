/*
 * Keeps the map visual of a construction site in step with simulation data. The static factory
 * copies a ConstructionInfo into cached fields and picks an opening event.
 * UpdateFromConstructionInfo copies it again only when one of five compared fields differs. Both
 * end in UpdateLevelBuild, which looks up the constructible definition and fills one level build
 * channel. The entity carries its settlement's GUID, which also decides whether the cursor can
 * hover it.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor.Framework;
    using Cyrotor.Mercury.Data.Presentation;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Fx.HgFx;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.WorldGenerator;
    using UnityEngine;

    public class PresentationConstruction : PresentationEntityLevelBuild
    {
        /// <summary>
        /// Filled from the settlement GUID in the info; GetCursorInfo makes the entity hoverable
        /// only while it is valid.
        /// </summary>
        public SimulationEntityGUID SettlementGUID;

        public static StaticString SettlementEvolutionAssetReferenceDatabaseName = new StaticString("*/District/SettlementEvolution");
        public static StaticString DistrictConstructionAssetReferenceDatabaseName = new StaticString("*/District/Construction");

        #region Inspectors
        static bool showPresentationConstructionValues = false;
        private int empireIndex;
        private StaticString visualAffinityName;
        private StaticString initialVisualAffinityName;
        private bool constructionIsStarted;
        private StaticString constructibleDefinitionName;
        override public void OnInspectorGUI()
        {
            base.OnInspectorGUI();
            if (TitleOnGUI("PresentationConstruction", ref showPresentationConstructionValues))
            {
                GUILayout.Label(string.Format("   constructibleDefinitionName : {0}", this.constructibleDefinitionName.ToString()));
                GUILayout.Label(string.Format("   visualAffinityName : {0}", this.visualAffinityName.ToString()));
                GUILayout.Label(string.Format("   initialVisualAffinityName : {0}", this.initialVisualAffinityName.ToString()));
                GUILayout.Label(string.Format("   constructionIsStarted : {0}", (this.constructionIsStarted ? "true" : "false")));
            }
        }
        #endregion
        static public PresentationConstruction CreatePresentationConstruction(ref ConstructionInfo constructionInfo, Transform entityFactoryTransform, bool isStartOrEmpireChange, bool isNewConstruction)
        {
            var presentationConstruction = AssetReferenceRepositoryRequestHelper.InstanciateEntity<PresentationConstruction>(PresentationEntityLevelBuildEnums.EntityType.Construction, entityFactoryTransform);

            // The simulation entity GUID here is the settlement's, not one belonging to the
            // construction itself.
            presentationConstruction.SimulationEntityGuid = constructionInfo.SettlementSimulationEntityGUID;
            presentationConstruction.RandomSeed = constructionInfo.PoolAllocationIndex;

            presentationConstruction.SettlementGUID = (SimulationEntityGUID)constructionInfo.SettlementSimulationEntityGUID;
            presentationConstruction.constructibleDefinitionName = constructionInfo.ConstructibleDefinitionName;
            presentationConstruction.empireIndex = constructionInfo.EmpireIndex;
            presentationConstruction.UpdatePosition(new WorldPosition(constructionInfo.TileIndex));

            presentationConstruction.visualAffinityName = constructionInfo.VisualAffinityName;
            presentationConstruction.initialVisualAffinityName = constructionInfo.InitialVisualAffinityName;
            presentationConstruction.constructionIsStarted = constructionInfo.IsStarted;


            // Event choice: a started construction plays Spawn and an unstarted one Idle, but
            // isStartOrEmpireChange being true or isNewConstruction being false overrides both
            // with HasBeenRevealed. For example, a started construction with isStartOrEmpireChange
            // false and isNewConstruction true gives Spawn.
            HgFxAnchorComponent.EventNameEnum eventName = presentationConstruction.constructionIsStarted ? HgFxAnchorComponent.EventNameEnum.Spawn : HgFxAnchorComponent.EventNameEnum.Idle;
            if (isStartOrEmpireChange || !isNewConstruction)
                eventName = HgFxAnchorComponent.EventNameEnum.HasBeenRevealed;

            presentationConstruction.UpdateLevelBuild(eventName);

            return presentationConstruction;
        }

        public void UpdateFromConstructionInfo(ref ConstructionInfo constructionInfo, bool isStartOrEmpireChange, bool isNewConstruction)
        {
            // Only these five fields are compared. The tile index is set at creation and not
            // checked here, so a change of tile alone does not rebuild the visual.
            if (this.constructionIsStarted != constructionInfo.IsStarted 
                || this.visualAffinityName != constructionInfo.VisualAffinityName 
                || this.initialVisualAffinityName != constructionInfo.InitialVisualAffinityName 
                || this.empireIndex != constructionInfo.EmpireIndex 
                || this.constructibleDefinitionName != constructionInfo.ConstructibleDefinitionName)
            {
                this.constructionIsStarted = constructionInfo.IsStarted;
                this.constructibleDefinitionName = constructionInfo.ConstructibleDefinitionName;
                this.empireIndex = constructionInfo.EmpireIndex;
                this.visualAffinityName = constructionInfo.VisualAffinityName;
                this.initialVisualAffinityName = constructionInfo.InitialVisualAffinityName;

                // Changes normally play Update, replaced by HasBeenRevealed under the same
                // conditions as in the factory.
                HgFxAnchorComponent.EventNameEnum eventName = HgFxAnchorComponent.EventNameEnum.Update;
                if (isStartOrEmpireChange || !isNewConstruction)
                    eventName = HgFxAnchorComponent.EventNameEnum.HasBeenRevealed;

                this.UpdateLevelBuild(eventName);
            }
        }

        #region PresentationEntity overrides
        public override void GetCursorInfo(out int priority, out bool hoverable)
        {
            priority = PresentationEntity.PriorityConstruction;
            hoverable = this.SettlementGUID.IsValid;
        }

        #endregion

        #region LevelBuild
        public override void UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum eventName)
        {
            base.UpdateLevelBuild(eventName);

            // Runs after the base update. An unknown definition name is logged and returns before
            // any channel is set, leaving layer 0 as it was.
            var constructibleDefinition = Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(constructibleDefinitionName);
            if (constructibleDefinition == null)
            {
                Diagnostics.LogError("In {0}, there is no entry in database {1} for {2}", this.GetType(), typeof(ConstructibleDefinition), this.constructibleDefinitionName);
                return;
            }

            AssetReferenceRepositoryRequest assetReferenceRequest = AssetReferenceRepositoryRequest.Create(ref DistrictConstructionAssetReferenceDatabaseName);
            // The definition fills its criteria first. FillRequest then sets the affinity
            // criteria, entity type, health status and event, so these later values are the ones
            // in place when the channel is set.
            AssetReferenceRepositoryRequestHelper.FillRequest(ref assetReferenceRequest, constructibleDefinition);
            this.FillRequest(ref assetReferenceRequest, eventName);
            // An unstarted construction loops its visual; a started one plays it once.
            presentationLevelBuildComponent.SetChannel((int)ChannelEnum.Layer0, ref assetReferenceRequest, this.constructionIsStarted ? HgFxAnchorComponent.RenderModeEnum.Single : HgFxAnchorComponent.RenderModeEnum.Loop);
        }

        private void FillRequest(ref AssetReferenceRepositoryRequest request, HgFxAnchorComponent.EventNameEnum eventName)
        {
            request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.VisualAffinityReference, ref this.visualAffinityName);
            request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.InitialVisualAffinityReference, ref this.initialVisualAffinityName);
            request.EntityType = PresentationEntityLevelBuildEnums.EntityType.Construction;
            request.HealthStatus = PresentationEntityLevelBuildEnums.HealthStatus.None;
            request.EventName = eventName;
        }

        #endregion
    }
}
