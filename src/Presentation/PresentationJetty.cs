/*
 * Keeps a jetty's visual in step with its simulation record. The factory method instantiates the
 * entity, places it on its tile, copies health, era and buyer affinity, and builds its first asset
 * request. Later snapshots go through UpdateFromJettyInfo, which does nothing unless tile, health
 * or era differ, then picks one effect event and rebuilds through UpdateLevelBuild, whose request
 * is built from the cached fields.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation;

public class PresentationJetty : PresentationEntityLevelBuild
{
	public static StaticString JettyAssetReferenceDatabaseName = new StaticString("*/District/Jetty");

	/// <summary>
	/// Last seen ransack health ratio. Snapshots are compared against it exactly, so any float
	/// difference counts as a change.
	/// </summary>
	private float healthRatio;

	/// <summary>
	/// -1 means no era. UpdateLevelBuild leaves the request's era unset while this is negative.
	/// </summary>
	private int era = -1;

	private StaticString buyerVisualAffinity;

	public static PresentationJetty CreatePresentationJetty(ref RoundHouseInfo jettyInfo, Transform entityFactoryTransform, bool isStartOrEmpireChange)
	{
		PresentationJetty presentationJetty = AssetReferenceRepositoryRequestHelper.InstanciateEntity<PresentationJetty>(PresentationEntityLevelBuildEnums.EntityType.Jetty, entityFactoryTransform);
		presentationJetty.UpdatePosition(new WorldPosition(jettyInfo.TileIndex));
		HgFxAnchorComponent.EventNameEnum eventName = HgFxAnchorComponent.EventNameEnum.Created;
		if (isStartOrEmpireChange)
		{
			eventName = HgFxAnchorComponent.EventNameEnum.Start;
		}
		presentationJetty.SimulationEntityGuid = jettyInfo.GUID;
		presentationJetty.RandomSeed = jettyInfo.PoolAllocationIndex;
		presentationJetty.healthRatio = jettyInfo.RansackHealthRatio;
		presentationJetty.era = jettyInfo.BuyerEraIndex;
		presentationJetty.buyerVisualAffinity = jettyInfo.BuyerVisualAffinity;
		// Must run after the fields above are set, since UpdateLevelBuild builds its request from
		// them.
		presentationJetty.UpdateLevelBuild(eventName);
		return presentationJetty;
	}

	public void UpdateFromJettyInfo(ref RoundHouseInfo jettyInfo, bool isStartOrEmpireChange)
	{
		bool positionChanged = base.WorldPosition.ToTileIndex() != jettyInfo.TileIndex;
		bool healthChanged = healthRatio != jettyInfo.RansackHealthRatio;
		bool eraChanged = era != jettyInfo.BuyerEraIndex;
		if (!positionChanged && !healthChanged && !eraChanged)
		{
			return;
		}
		if (positionChanged)
		{
			UpdatePosition(new WorldPosition(jettyInfo.TileIndex));
		}
		// Later checks overwrite earlier ones: a health change beats an era change, which beats
		// the start flag. For example, an era change plus health falling from 1.0 to 0.4 gives
		// Ransack, while a move alone without the flag stays None.
		HgFxAnchorComponent.EventNameEnum eventNameEnum = HgFxAnchorComponent.EventNameEnum.None;
		if (isStartOrEmpireChange)
		{
			eventNameEnum = HgFxAnchorComponent.EventNameEnum.Start;
		}
		if (eraChanged)
		{
			eventNameEnum = HgFxAnchorComponent.EventNameEnum.Replacing;
			era = jettyInfo.BuyerEraIndex;
			// Affinity is refreshed only together with the era, so an affinity change with an
			// unchanged era is not picked up.
			buyerVisualAffinity = jettyInfo.BuyerVisualAffinity;
		}
		if (healthChanged)
		{
			if (jettyInfo.RansackHealthRatio < healthRatio)
			{
				eventNameEnum = HgFxAnchorComponent.EventNameEnum.Ransack;
			}
			else if (jettyInfo.RansackHealthRatio > healthRatio)
			{
				eventNameEnum = HgFxAnchorComponent.EventNameEnum.Created;
			}
			healthRatio = jettyInfo.RansackHealthRatio;
		}
		UpdateLevelBuild(eventNameEnum);
	}

	public override void GetCursorInfo(out int priority, out bool hoverable)
	{
		priority = PriorityJetty;
		hoverable = true;
	}

	public override void UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum eventName)
	{
		base.UpdateLevelBuild(eventName);
		AssetReferenceRepositoryRequest empty = AssetReferenceRepositoryRequest.Create(ref JettyAssetReferenceDatabaseName);
		empty.EntityType = PresentationEntityLevelBuildEnums.EntityType.Jetty;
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
