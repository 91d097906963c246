/*
 * Builds capture point visuals for a battle and fills asset requests with an empire's faction look
 * and colors. CreatePresentationCapturePoints spawns one level build component per capture point
 * and fills two channels through FillEmpireInfosToRequest. Channel 1 uses the current owner, and
 * channel 0 uses the originating empire only when the originator is not a known settlement.
 * GetCapturePointVisualAffinity repeats the faction and era lookup without touching a request.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor.Mercury.Simulation;

	public class PresentationBattleHelper
	{
		public static void CreatePresentationCapturePoints(BattleCapturePoint[] capturePoints, out PresentationLevelBuildComponent[] presentationCapturePoints)
		{
			// A null array yields an empty result array.
			int capturePointCount = capturePoints != null ? capturePoints.Length : 0;

			presentationCapturePoints = new PresentationLevelBuildComponent[capturePointCount];

			for (int i = 0; i < capturePointCount; ++i)
			{
				PresentationLevelBuildComponent capturePoint = Presentation.PresentationEntityMeshController.CreatePresentationLevelBuildComponent("CapturePoint");
				int empireIndex = capturePoints[i].OwnerEmpireIndex;
				capturePoint.SetColor(true, empireIndex, AssetReferenceRepository.DefaultBuildingEvent);
				capturePoint.WorldPosition = capturePoints[i].Position;
				capturePoint.SetRandomSeed(0);

				StaticString presentationBattleDatabaseName = PresentationBattle.CapturePointAssetReferenceDatabaseName;
				AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref presentationBattleDatabaseName);
				request.CapturePointType = PresentationEntityLevelBuildEnums.CapturePointType.Bass;
				request.EventName = AssetReferenceRepository.DefaultBuildingEvent;
				
				// GetIndexForSettlement returns -1 when the originator guid is not a settlement.
				// Only then is channel 0 set, using the originating empire's faction and colors.
				if (Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(capturePoints[i].OriginatorGUID) == -1)
				{
					FillEmpireInfosToRequest(capturePoints[i].OriginatorEmpireIndex, ref request);
					capturePoint.SetChannel(0, ref request, Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.RenderModeEnum.Normal, false);
				}

				// The same request is reused for channel 1. The Bass type is replaced by Bonus,
				// and the owner's empire info overwrites the criteria and colors written for
				// channel 0.
				request.CapturePointType = PresentationEntityLevelBuildEnums.CapturePointType.Bonus;
				FillEmpireInfosToRequest(empireIndex, ref request);
				capturePoint.SetChannel(1, ref request, Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.RenderModeEnum.Normal, false);

				// The hex offset coordinates map to a 2D plane position. Its y becomes world z,
				// and the point is placed at height 0.
				Vector2 planePosition = TerrainHexagonMath.OffsetHexToPlanePosition(capturePoints[i].Position.ToHexagonOffsetCoords());
				capturePoint.transform.position = new Vector3(planePosition.x, 0, planePosition.y);

				if (!capturePoint.gameObject.activeSelf)
				{
					capturePoint.gameObject.SetActive(true);
				}

				capturePoint.enabled = true;

				presentationCapturePoints[i] = capturePoint;
			}
		}

		public static StaticString GetCapturePointVisualAffinity(int capturePointEmpireIndex)
		{
			StaticString capturePointFaction = Snapshots.GameSnapshot.PresentationData.EmpireInfo[capturePointEmpireIndex].CurrentFactionDefinitionName;
			// An unknown faction falls back to NoBuildingVisualAffinity. Otherwise the affinity
			// depends on the empire's current era index.
			if (Databases.GetDatabase<FactionDefinition>().TryGetValue(capturePointFaction, out FactionDefinition capturePolintFactionDefinition) == false)
			{
				return FactionDefinition.NoBuildingVisualAffinity;
			}
			int capturePointCurrentEraIndex = Snapshots.GameSnapshot.PresentationData.EmpireInfo[capturePointEmpireIndex].EraIndex;
			StaticString buildingVisualAffinity = capturePolintFactionDefinition.GetBuildingVisualAffinityFor(capturePointCurrentEraIndex);
			return buildingVisualAffinity;
		}

		public static bool FillEmpireInfosToRequest(int empireIndex, ref AssetReferenceRepositoryRequest request)
		{
			Cyrotor.StaticString capturePointFaction = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].CurrentFactionDefinitionName;
			IDatabase<Cyrotor.Mercury.Data.Simulation.FactionDefinition> factionDefinitions = Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.FactionDefinition>();
			FactionDefinition capturePolintFactionDefinition;
			StaticString buildingVisualAffinity = FactionDefinition.NoBuildingVisualAffinity;
			if (factionDefinitions.TryGetValue(capturePointFaction, out capturePolintFactionDefinition))
			{
				int capturePointCurrentEraIndex = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].EraIndex;
				buildingVisualAffinity = capturePolintFactionDefinition.GetBuildingVisualAffinityFor(capturePointCurrentEraIndex);
			}

			// Both faction criteria get the same affinity, which stays NoBuildingVisualAffinity
			// when the faction lookup fails.
			request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.FactionType0, ref buildingVisualAffinity);
			request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.FactionType1, ref buildingVisualAffinity);

			// The method returns true when the colors come from the empire's primary, secondary
			// and tertiary colors, and false when all three fall back to white.
			if (Cyrotor.Mercury.Interop.Snapshots.GameSnapshot != null
				&& Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData != null
				&& Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo != null)
			{
				request.Context.Color0 = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].PrimaryColor;
				request.Context.Color1 = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].SecondaryColor;
				request.Context.Color2 = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].TertiaryColor;

				return true;
			}
			else
			{
				request.Context.Color0 = Color.white;
				request.Context.Color1 = Color.white;
				request.Context.Color2 = Color.white;
				return false;
			}
		}
	}
}
