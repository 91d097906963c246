/*
 * Keeps a minor-faction spawn point's visual in step with its snapshot record. The factory method
 * places the entity, caches visual affinity, building affinity and era, and builds the first asset
 * request. UpdateFromSpawnPointInfo rebuilds only when visual affinity, era or tile differ, using
 * the Replacing event unless the start flag asks for Start. UpdateLevelBuild adds each affinity
 * criterion only when it is non-empty, and the era only when it is non-negative.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation;

public class PresentationSpawnPoint : PresentationEntityLevelBuild
{
	private StaticString visualAffinity = StaticString.Empty;

	/// <summary>
	/// Set only at creation; UpdateFromSpawnPointInfo does not refresh it.
	/// </summary>
	private StaticString buildingVisualAffinity = StaticString.Empty;

	/// <summary>
	/// Defaults to 0. A negative value leaves the request's era unset.
	/// </summary>
	private int era;

	private static StaticString spawnPointAssetReferenceDatabaseName = new StaticString("*/MinorFactionSpawnPoint");

	public static PresentationSpawnPoint CreatePresentationSpawnPoint(ref SpawnPointInfo spawnPointInfo, Transform entityFactoryTransform, bool isStartOrEmpireChange)
	{
		PresentationSpawnPoint presentationSpawnPoint = AssetReferenceRepositoryRequestHelper.InstanciateEntity<PresentationSpawnPoint>(PresentationEntityLevelBuildEnums.EntityType.SpawnPoint, entityFactoryTransform);
		presentationSpawnPoint.UpdatePosition(new WorldPosition(spawnPointInfo.TileIndex));
		HgFxAnchorComponent.EventNameEnum eventName = HgFxAnchorComponent.EventNameEnum.Created;
		if (isStartOrEmpireChange)
		{
			eventName = HgFxAnchorComponent.EventNameEnum.Start;
		}
		presentationSpawnPoint.SimulationEntityGuid = spawnPointInfo.GUID;
		presentationSpawnPoint.RandomSeed = spawnPointInfo.PoolAllocationIndex;
		presentationSpawnPoint.visualAffinity = spawnPointInfo.VisualAffinity;
		presentationSpawnPoint.buildingVisualAffinity = spawnPointInfo.BuildingVisualAffinity;
		presentationSpawnPoint.era = spawnPointInfo.Era;
		// The fields must be set first, because UpdateLevelBuild reads them.
		presentationSpawnPoint.UpdateLevelBuild(eventName);
		return presentationSpawnPoint;
	}

	public void UpdateFromSpawnPointInfo(ref SpawnPointInfo spawnPointInfo, bool isStartOrEmpireChange)
	{
		bool hasVisualAffinityChanged = visualAffinity != spawnPointInfo.VisualAffinity;
		bool hasEraChanged = era != spawnPointInfo.Era;
		bool hasTileChanged = base.WorldPosition.ToTileIndex() != spawnPointInfo.TileIndex;
		// Any single difference triggers a rebuild, and the event is never None: it is Replacing,
		// or Start when the flag is set.
		if (hasVisualAffinityChanged || hasEraChanged || hasTileChanged)
		{
			// The cached values are updated before the rebuild because UpdateLevelBuild reads
			// them.
			visualAffinity = spawnPointInfo.VisualAffinity;
			era = spawnPointInfo.Era;
			if (hasTileChanged)
			{
				UpdatePosition(new WorldPosition(spawnPointInfo.TileIndex));
			}
			HgFxAnchorComponent.EventNameEnum eventName = HgFxAnchorComponent.EventNameEnum.Replacing;
			if (isStartOrEmpireChange)
			{
				eventName = HgFxAnchorComponent.EventNameEnum.Start;
			}
			UpdateLevelBuild(eventName);
		}
	}

	public override void GetCursorInfo(out int priority, out bool hoverable)
	{
		priority = PrioritySpawnPoint;
		hoverable = true;
	}

	public override void UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum eventName)
	{
		base.UpdateLevelBuild(eventName);
		AssetReferenceRepositoryRequest empty = AssetReferenceRepositoryRequest.Create(ref spawnPointAssetReferenceDatabaseName);
		empty.EntityType = PresentationEntityLevelBuildEnums.EntityType.SpawnPoint;
		empty.EventName = eventName;
		// An empty affinity adds no criterion, so the request is not narrowed by it.
		if (!StaticString.IsNullOrEmpty(visualAffinity))
		{
			empty.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.PresentationVisualAffinity, ref visualAffinity);
		}
		if (!StaticString.IsNullOrEmpty(buildingVisualAffinity))
		{
			empty.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.BuyerAffinityVisual, ref buildingVisualAffinity);
		}
		if (era >= 0)
		{
			empty.Era = era;
		}
		presentationLevelBuildComponent.SetChannel(0, ref empty);
		base.UpdateLevelBuild(eventName);
	}
}
