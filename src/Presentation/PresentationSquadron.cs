/*
 * Presents an air squadron as a unit holder whose PresentationUnit is built lazily from the cached
 * SquadronInfo. SetIsInAction toggles the game object and creates the unit on first activation,
 * which also marks the squadron ready and hoverable. Position updates drag the separate pawns
 * container along, and OnDestroy releases the unit and destroys that container. When cached data
 * is missing, health falls back to a snapshot lookup and voice gender falls back to Any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation;

public class PresentationSquadron : PresentationUnitHolder
{
	[NonSerialized]
	public int EmpireIndex;

	[NonSerialized]
	public bool IsLockedByBattle;

	[NonSerialized]
	public bool IsLockedByAirStrike;

	private SquadronInfo squadronInfo;

	private bool doUpdateMesh;

	private bool doUpdateMeshIsInAction;

	private List<PresentationUnit> workingNeighbourUnits = new List<PresentationUnit>(6);

	public bool IsReady { get; private set; }

	public SquadronInfo SquadronInfo
	{
		get
		{
			return squadronInfo;
		}
		set
		{
			squadronInfo = value;
		}
	}

	public override void CreatePresentationUnit()
	{
		InstantiatePawnsContainer();
		// Reads squadronInfo, so SquadronInfo must be set before this runs.
		PresentationUnit = new PresentationUnit(this, squadronInfo.EmpireIndex);
		PresentationUnit.SetUnitDefinition(squadronInfo.LeaderUnitDefinitionName);
		PresentationUnit.PresentationUnitDefinition = PresentationUnit.UnitDefinition.PresentationUnitDefinition;
		PresentationUnit.IsLoaded = true;
		IsReady = true;
	}

	public override void GetCursorInfo(out int priority, out bool hoverable)
	{
		priority = PrioritySquadron;
		// Not hoverable until CreatePresentationUnit has run.
		hoverable = IsReady && PresentationUnit != null;
	}

	public void SetIsInAction(bool isInAction)
	{
		if (!isInAction)
		{
			// Deactivating returns early and keeps any existing unit.
			base.GameObject.SetActive(value: false);
			return;
		}
		if (!base.GameObject.activeInHierarchy)
		{
			base.GameObject.SetActive(value: true);
		}
		if (PresentationUnit == null)
		{
			CreatePresentationUnit();
		}
	}

	public override string ToString()
	{
		return base.name;
	}

	public override void UpdatePosition(WorldPosition worldPosition)
	{
		base.UpdatePosition(worldPosition);
		if (pawnsContainer != null)
		{
			// The container is placed under this object's parent rather than under this object, so
			// it has to be reparented and moved to this transform's position by hand.
			pawnsContainer.SetParent(base.Transform.parent, worldPositionStays: true);
			pawnsContainer.position = base.transform.position;
		}
	}

	public override bool IsSafe()
	{
		return true;
	}

	public override List<PresentationUnit> GetEnemyNeighbours(WorldPosition fromTile)
	{
		return workingNeighbourUnits;
	}

	public override Transform GetPawnsContainer()
	{
		return pawnsContainer;
	}

	public SquadronInfo GetSquadronInfo()
	{
		GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
		// Linear scan of the snapshot's squadron array by GUID. On a miss it logs an error and
		// returns a default record whose health ratio is 0.
		for (int i = 0; i < presentationData.SquadronInfo.Length; i++)
		{
			ref SquadronInfo candidateInfo = ref presentationData.SquadronInfo.Data[i];
			if (candidateInfo.SimulationEntityGUID == SimulationEntityGuid)
			{
				return candidateInfo;
			}
		}
		Diagnostics.LogError("Failed to find Squadron for #" + SimulationEntityGuid);
		return default(SquadronInfo);
	}

	public override float GetHealthRatio()
	{
		// A zero GUID means no cached record, so the snapshot is searched instead.
		if (SquadronInfo.SimulationEntityGUID != 0L)
		{
			return SquadronInfo.HealthRatio;
		}
		return GetSquadronInfo().HealthRatio;
	}

	internal void TeleportToPosition(WorldPosition position)
	{
		UpdatePosition(position);
		if (PresentationUnit != null)
		{
			PresentationUnit.OnTeleportation();
		}
	}

	protected void OnDestroy()
	{
		if (PresentationUnit != null)
		{
			PresentationUnit.Release();
			PresentationUnit = null;
		}
		if (pawnsContainer != null)
		{
			UnityEngine.Object.Destroy(pawnsContainer.gameObject);
		}
		IsReady = false;
	}

	protected override IEnumerator Start()
	{
		yield return base.Start();
	}

	protected override UnitVoiceGender GetUnitVoiceGenderFilter()
	{
		// Falls back to Any when the formation or its leader air unit can't be found.
		if (Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation((SimulationEntityGUID)SquadronInfo.SimulationEntityGUID, out var presentationAirFormation) && presentationAirFormation.TryGetAirUnit(SquadronInfo.LeaderUnitGUID, out var presentationAirUnit))
		{
			return presentationAirUnit.MainPawn.Definition.UnitVoiceGender;
		}
		return UnitVoiceGender.Any;
	}
}
