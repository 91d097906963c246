/*
 * Builds and fills AssetReferenceRepositoryRequest values that look up assets in
 * AssetReferenceRepository. A request is created against a named database, then the FillRequest
 * overloads set its criteria in place through ref: constructible kind and name, visual affinities,
 * health status, era and pollution, plus district state, fortification level and event name. The
 * full FillRequest chains the smaller fills, and the district request creator calls it with
 * defaults. InstanciateEntity uses a request to find a prefab by entity type and instantiates it.
 */
using UnityEngine;

using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx.HgFx;

namespace Cyrotor.Mercury.Presentation
{
    public static class AssetReferenceRepositoryRequestHelper
    {
        /// <summary>
        /// Database name passed by ref to Create for entity-type prefab lookups.
        /// </summary>
        private static StaticString entityTypeToPrefabAssetDatabaseName = new StaticString("*/EntityTypeToPrefab");
        /// <summary>
        /// Looks up the prefab for entityType, instantiates it as a child of
        /// entityFactoryTransform, and returns the T component on the new object's root.
        /// </summary>
        public static T InstanciateEntity<T>(PresentationEntityLevelBuildEnums.EntityType entityType, Transform entityFactoryTransform) where T : UnityEngine.Component
        {
            AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref AssetReferenceRepositoryRequestHelper.entityTypeToPrefabAssetDatabaseName);
            request.EntityType = entityType;
            GameObject gameObject = null;
            AssetReferenceRepository.Instance().GetAsset<GameObject>(ref request, ref gameObject);
            return GameObject.Instantiate(gameObject, entityFactoryTransform).GetComponent<T>();
        }
        private static StaticString tileFeedbackToTileFeedbackDefinitionDatabaseName = new StaticString("*/TileFeedback");
        /// <summary>
        /// Uses the same affinity for both current and initial affinity, with fortification 0,
        /// Functional state, full health (ratio 1) and no event.
        /// </summary>
        public static AssetReferenceRepositoryRequest CreateAssetReferenceRepositoryRequest(ref StaticString constructionDefinitionName, ref StaticString visualAffinityName, int eraIndex, float pollutionNet = 0f)
        {
            AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref PresentationDistrict.DistrictAssetReferenceDatabaseName);
            ConstructibleDefinition constructibleDefinition = Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(constructionDefinitionName);
            FillRequest(ref request, constructibleDefinition, ref visualAffinityName, ref visualAffinityName, 0, PresentationEntityLevelBuildEnums.DistrictState.Functional, 1f, HgFxAnchorComponent.EventNameEnum.None, eraIndex, pollutionNet);
            return request;
        }

        public static AssetReferenceRepositoryRequest CreateAssetReferenceRepositoryRequest(PresentationEntityLevelBuildEnums.TileFeedback tileFeedback)
        {
            AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref AssetReferenceRepositoryRequestHelper.tileFeedbackToTileFeedbackDefinitionDatabaseName);
            request.TileFeedback = tileFeedback;
            return request;
        }

        public static void FillRequest(ref AssetReferenceRepositoryRequest request, ConstructibleDefinition constructibleDefinition)
        {
            // An empty name is used when there is no definition.
            StaticString nameConstructible = constructibleDefinition != null ? constructibleDefinition.Name : StaticString.Empty;
            if (constructibleDefinition != null)
            {
                StaticString visualAffinity = constructibleDefinition.ConstructibleVisualAffinity.ElementName;
                if (!StaticString.IsNullOrEmpty(visualAffinity))
                {
                    request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.ConstructibleVisualAffinity, ref visualAffinity);
                }
            }
            // Each kind check is separate, so every kind the definition matches sets its own
            // criterion to the same name.
            if (constructibleDefinition as DistrictDefinition != null)
            {
                request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.DistrictDefinition, ref nameConstructible);
            }
            if (constructibleDefinition as HolySiteDefinition != null)
            {
                request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.HolySiteDefinition, ref nameConstructible);
            }
            if (constructibleDefinition as ArtificialWonderDefinition)
            {
                request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.ArtificialWonderDefinition, ref nameConstructible);
            }
            if (constructibleDefinition as SettlementEvolutionDefinition)
            {
                request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.SettlementEvolutionDefinition, ref nameConstructible);
            }
        }

        public static void FillRequest(ref AssetReferenceRepositoryRequest request, ref StaticString visualAffinityName, ref StaticString initialVisualAffinityName)
        {
            request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.VisualAffinity, ref visualAffinityName);
            request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.InitialVisualAffinity, ref initialVisualAffinityName);
        }

        public static void FillRequestWithHealthRatio(ref AssetReferenceRepositoryRequest request, float healthRatio)
        {
            // Maps the ratio to a health status bucket rather than storing it directly.
            request.HealthStatus = PresentationEntityLevelBuildEnums.GetHealthStatusFromHealthProportion(healthRatio);
        }

        public static void FillRequestWithEraIndex(ref AssetReferenceRepositoryRequest request, int eraIndex)
        {
            // A negative index leaves the Era criterion unset. Otherwise the index selects from
            // the repository's era names and must be within that array.
            if (eraIndex >= 0)
            {
                StaticString[] names = AssetReferenceRepository.Instance().Names(AssetReferenceRepository.CriteriaEnum.Era);
                request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.Era, ref names[eraIndex]);
            }
        }

        /// <summary>
        /// Runs the definition, affinity, health, era and pollution fills, then writes the
        /// remaining fields directly. EntityType is reset to None so these lookups are not keyed by
        /// entity type.
        /// </summary>
        public static void FillRequest(ref AssetReferenceRepositoryRequest request, ConstructibleDefinition constructibleDefinition, ref StaticString visualAffinityName, ref StaticString initialVisualAffinityName, int fortificationLevel, PresentationEntityLevelBuildEnums.DistrictState districtState, float healthRatio, HgFxAnchorComponent.EventNameEnum eventName, int eraIndex, float pollutionNet)
        {
            FillRequest(ref request, constructibleDefinition);
            FillRequest(ref request, ref visualAffinityName, ref initialVisualAffinityName);
            FillRequestWithHealthRatio(ref request, healthRatio);
            FillRequestWithEraIndex(ref request, eraIndex);
            FillRequest(ref request, pollutionNet);
            request.DistrictState = districtState;
            request.EntityType = PresentationEntityLevelBuildEnums.EntityType.None;
            // Converts the numeric level into the enum that the request stores.
            request.FortificationLevel = PresentationEntityLevelBuildEnums.GetFortificationLevelFromLevel(fortificationLevel);
            request.EventName = eventName;
        }

        public static void FillRequest(ref AssetReferenceRepositoryRequest request, float pollutionNet)
        {
            // Converts the net pollution value into the request's pollution level.
            request.Pollution = PresentationEntityLevelBuildEnums.GetPollutionFromNet(pollutionNet);
        }
    }
}
