/*
 * Keeps a round house's visual in step with its simulation record. Creation instantiates the
 * entity, sets its tile, seed and GUID, caches health ratio, buyer era and buyer affinity, and
 * then requests its first build. UpdateFromRoundHouseInfo returns early when tile, health and era
 * all match the snapshot. Otherwise it moves the entity if needed, settles on one effect event and
 * calls UpdateLevelBuild, which turns the cached fields into an asset request on channel 0.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation;

public class PresentationRoundHouse : PresentationEntityLevelBuild
{
	public static StaticString RoundHouseAssetReferenceDatabaseName = new StaticString("*/District/RoundHouse");

	private float healthRatio;

	/// <summary>
	/// Starts at -1, meaning no era. While it stays negative, the request's era is not set.
	/// </summary>
	private int era = -1;

	private StaticString buyerVisualAffinity;

	public static PresentationRoundHouse CreatePresentationRoundHouse(ref RoundHouseInfo roundHouseInfo, Transform entityFactoryTransform, bool isStartOrEmpireChange)
	{
		PresentationRoundHouse presentationRoundHouse = AssetReferenceRepositoryRequestHelper.InstanciateEntity<PresentationRoundHouse>(PresentationEntityLevelBuildEnums.EntityType.RoundHouse, entityFactoryTransform);
		presentationRoundHouse.UpdatePosition(new WorldPosition(roundHouseInfo.TileIndex));
		HgFxAnchorComponent.EventNameEnum eventName = HgFxAnchorComponent.EventNameEnum.Created;
		if (isStartOrEmpireChange)
		{
			eventName = HgFxAnchorComponent.EventNameEnum.Start;
		}
		presentationRoundHouse.SimulationEntityGuid = roundHouseInfo.GUID;
		presentationRoundHouse.RandomSeed = roundHouseInfo.PoolAllocationIndex;
		presentationRoundHouse.healthRatio = roundHouseInfo.RansackHealthRatio;
		presentationRoundHouse.era = roundHouseInfo.BuyerEraIndex;
		presentationRoundHouse.buyerVisualAffinity = roundHouseInfo.BuyerVisualAffinity;
		// The cached fields are set before this call because the request is built from them.
		presentationRoundHouse.UpdateLevelBuild(eventName);
		return presentationRoundHouse;
	}

	public void UpdateFromRoundHouseInfo(ref RoundHouseInfo roundHouseInfo, bool isStartOrEmpireChange)
	{
		bool hasTileChanged = base.WorldPosition.ToTileIndex() != roundHouseInfo.TileIndex;
		bool hasHealthChanged = healthRatio != roundHouseInfo.RansackHealthRatio;
		bool hasEraChanged = era != roundHouseInfo.BuyerEraIndex;
		if (!hasTileChanged && !hasHealthChanged && !hasEraChanged)
		{
			return;
		}
		if (hasTileChanged)
		{
			UpdatePosition(new WorldPosition(roundHouseInfo.TileIndex));
		}
		// Each later check overrides the one before: start flag, then era change (Replacing), then
		// health change. For example, health dropping from 0.8 to 0.3 yields Ransack even if the
		// era also changed. A tile-only move without the flag sends None.
		HgFxAnchorComponent.EventNameEnum eventNameEnum = HgFxAnchorComponent.EventNameEnum.None;
		if (isStartOrEmpireChange)
		{
			eventNameEnum = HgFxAnchorComponent.EventNameEnum.Start;
		}
		if (hasEraChanged)
		{
			eventNameEnum = HgFxAnchorComponent.EventNameEnum.Replacing;
			era = roundHouseInfo.BuyerEraIndex;
			// Affinity is copied only when the era changes, so a new affinity under the same era
			// is ignored.
			buyerVisualAffinity = roundHouseInfo.BuyerVisualAffinity;
		}
		if (hasHealthChanged)
		{
			if (roundHouseInfo.RansackHealthRatio < healthRatio)
			{
				eventNameEnum = HgFxAnchorComponent.EventNameEnum.Ransack;
			}
			else if (roundHouseInfo.RansackHealthRatio > healthRatio)
			{
				eventNameEnum = HgFxAnchorComponent.EventNameEnum.Created;
			}
			healthRatio = roundHouseInfo.RansackHealthRatio;
		}
		UpdateLevelBuild(eventNameEnum);
	}

	public override void GetCursorInfo(out int priority, out bool hoverable)
	{
		priority = PriorityRoundHouse;
		hoverable = true;
	}

	public override void UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum eventName)
	{
		base.UpdateLevelBuild(eventName);
		// A fresh request is built on every call from the cached fields and handed to channel 0 of
		// the level build component.
		AssetReferenceRepositoryRequest empty = AssetReferenceRepositoryRequest.Create(ref RoundHouseAssetReferenceDatabaseName);
		empty.EntityType = PresentationEntityLevelBuildEnums.EntityType.RoundHouse;
		empty.EventName = eventName;
		if (era >= 0)
		{
			empty.Era = era;
		}
		empty.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.BuyerAffinityVisual, ref buyerVisualAffinity);
		AssetReferenceRepositoryRequestHelper.FillRequestWithHealthRatio(ref empty, healthRatio);
		presentationLevelBuildComponent.SetChannel(0, ref empty);
	}
}
