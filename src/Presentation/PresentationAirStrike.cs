/*
 * Plays back one air strike report on screen, one action at a time, and drives the attacking and
 * defending formations through each stage. Synchronize reads the report from the snapshot and runs
 * the next action whenever IsWaitingForActionEnd says the current stage has finished, so handlers
 * run strictly in report order. Each handler sets CurrentAirStrikeState, which the per-frame
 * updates and the wait checks read. Dogfight data arrives in two Dogfight actions: attacker units
 * first, then defender units, which builds the DogfightSequence entries. UpdateDogfights then
 * advances those entries each frame until they all finish.
 */
using Cyrotor.Framework;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Wwise.Audio;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation;

public class PresentationAirStrike
{
	/// <summary>
	/// Per-strike unit lists and counts collected from the Dogfight actions and read when dogfight
	/// targets and sequences are built; the constructor initializes it.
	/// </summary>
	private AirStrikeData airStrikeData;

	/// <summary>
	/// One entry per scripted pass. Entries are copied out, changed and written back (see
	/// UpdateDogfights), so a change to a local copy only lasts once it is stored back.
	/// </summary>
	private List<DogfightSequence> dogfightSequences = new List<DogfightSequence>();

	/// <summary>
	/// Scratch queue of attacker units waiting to be assigned to defenders; PrepareDefenderTargets
	/// clears and drains it.
	/// </summary>
	private List<PresentationAirUnit> workingAttackerUnits = new List<PresentationAirUnit>();

	/// <summary>
	/// Smoothed path points for the defender currently being processed. They are rebuilt for each
	/// defender, so that defender's sequences must be filled before the next path overwrites them.
	/// </summary>
	private List<Vector3> workingPoints = new List<Vector3>();

	/// <summary>
	/// Flipped before each path is built and reset to 1 per dogfight, so the first defender passes
	/// on side -1, the second on +1, and so on alternately.
	/// </summary>
	private float workingSideSign = 1f;

	/// <summary>
	/// Sum of the current path's segment lengths, used to turn a distance along the path into a
	/// 0..1 completion value.
	/// </summary>
	private float workingTotalPathLength;

	/// <summary>
	/// Segment data for the current path, one entry fewer than the number of points.
	/// </summary>
	private MovementAnimationStateMachine.PathSegmentInfo[] workingSegmentInfos;

	/// <summary>
	/// When true, the NuclearStrike stage keeps waiting and Synchronize runs no further actions.
	/// </summary>
	private bool lockedByCameraSequence;

	/// <summary>
	/// Once set, it stays set for this instance and suppresses the nuclear take-off and its siren
	/// in OnNuclearTrigger.
	/// </summary>
	private bool skipMissileTakeOff;

	public AirStrikeReportGroupInfo Attacker;

	public AirStrikeReportGroupInfo Defender;

	public SimulationEntityGUID AirStrikeGuid;

	public WorldPosition TargetPosition;

	public WorldPosition AttackerPosition;

	public Direction AirStrikeMainDirection;

	public System.Random Random;

	public BattleReportAction AirStrikeBattleReportAction;

	/// <summary>
	/// Set at construction for strikes that belong to a battle. While it is true, the Preparation
	/// stage keeps waiting even after both formations are ready.
	/// </summary>
	public bool WaitingForBattleAction;

	public bool StrikeScheduled;

	/// <summary>
	/// Starts at Invalid. The per-frame updates run only for states that fall strictly between
	/// Destroyed and Finished in enum order.
	/// </summary>
	public PresentationAirStrikeStatus CurrentAirStrikeState = PresentationAirStrikeStatus.Invalid;

	/// <summary>
	/// Index of the last executed report action. A value of -1 means none has run, so the first
	/// Synchronize starts at action 0.
	/// </summary>
	public int CurrentActionIndex = -1;

	/// <summary>
	/// Raised once after each action that Synchronize executes.
	/// </summary>
	public event Action<PresentationAirStrike> ActionExecuted;

	/// <summary>
	/// Bound to OnProjectileImpact by the constructor and cleared by Destroy.
	/// </summary>
	public Action AirStrikeProjectileImpactAction;

	/// <summary>
	/// Both acknowledgement orders are built once; their EmpireIndex is refreshed from the local
	/// empire before each post.
	/// </summary>
	private OrderAirStrikeStartAcknowledge orderAirStrikeStartAcknowledge;

	private OrderAirStrikeResultAcknowledge orderAirStrikeResultAcknowledge;

	/// <summary>
	/// Replaced from the report snapshot on every Synchronize call; later handlers and
	/// OnProjectileImpact read this copy.
	/// </summary>
	private AirStrikeReport airStrikeReport;

	private PresentationAirStrikeFormation attackerAirStrikeFormation;

	private PresentationAirStrikeFormation defenderAirStrikeFormation;

	private IAudioModulesService audioModulesService;

	/// <summary>
	/// Settlement of the defender's district, or Zero when the defender's main entity is not a
	/// district. Siren audio events are sent only when it IsValid.
	/// </summary>
	private SimulationEntityGUID cityGUID;

	/// <summary>
	/// A non-zero BattleGUID marks a strike that is part of a battle. Such strikes skip the health
	/// overrides at load and hand impacts to the battle.
	/// </summary>
	public bool IsBattleAirStrike => airStrikeReport.BattleGUID != SimulationEntityGUID.Zero;

	/// <summary>
	/// Advances each unfinished sequence by its own progress type. Finished entries stay in the
	/// list and are simply skipped.
	/// </summary>
	private void UpdateDogfights()
	{
		int count = dogfightSequences.Count;
		for (int i = 0; i < count; i++)
		{
			if (!dogfightSequences[i].IsFinished)
			{
				// List<T> returns a copy of each entry, so the update works on a local copy that
				// is stored back afterwards.
				DogfightSequence value = dogfightSequences[i];
				if (value.SequenceType == DogfightSequence.SequenceProgressType.PathProgress)
				{
					UpdateDogfightPathProgress(ref value);
				}
				else if (value.SequenceType == DogfightSequence.SequenceProgressType.DelayProgress)
				{
					UpdateDogfightDelayProgress(ref value);
				}
				// Without this write-back, IsStarted and IsFinished would be lost, and the start
				// triggers would fire again every frame.
				dogfightSequences[i] = value;
			}
		}
	}

	/// <summary>
	/// Handles one pass between a defending plane and one of its targets. In the pair, AttackerPawn
	/// is the defending unit's pawn and DefenderPawn is the targeted attacking unit's pawn (see
	/// FillDogfightSequence). On the first call it starts the attack animations. Once the defending
	/// pawn has travelled far enough along its path, it applies deaths, crash paths and hits.
	/// </summary>
	private void UpdateDogfightPathProgress(ref DogfightSequence dogfightSequence)
	{
		PawnPair pawnPair = dogfightSequence.PawnPair;
		PresentationPawn attackerPawn = pawnPair.AttackerPawn;
		PresentationPawn defenderPawn = pawnPair.DefenderPawn;
		// Start-up runs once. A pawn that will kill or damage the other plays its attack
		// animation. For example, the Attacker fatality flag means the defending pawn dies, so the
		// opposing pawn fires.
		if (!dogfightSequence.IsStarted)
		{
			dogfightSequence.IsStarted = true;
			if ((pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Attacker) != 0)
			{
				defenderPawn.SetAnimationTrigger(AnimationVariableNames.TriggerAttack, defenderPawn.SubPawns, defenderPawn.SubPawns.Length);
			}
			if ((pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Defender) != 0)
			{
				attackerPawn.SetAnimationTrigger(AnimationVariableNames.TriggerAttack, attackerPawn.SubPawns, attackerPawn.SubPawns.Length);
			}
			if (dogfightSequence.IsDefenderDamaged)
			{
				defenderPawn.SetAnimationTrigger(AnimationVariableNames.TriggerAttack, defenderPawn.SubPawns, defenderPawn.SubPawns.Length);
			}
			if (dogfightSequence.IsTargetDamaged)
			{
				attackerPawn.SetAnimationTrigger(AnimationVariableNames.TriggerAttack, attackerPawn.SubPawns, attackerPawn.SubPawns.Length);
			}
		}
		bool isPassOver = false;
		// The pass is over when path progress reaches PathCompletion, when the pawn reports moving
		// but has no progress and no move state, or when it is not moving at all. For example,
		// with PathCompletion 0.4 the pass ends on the first frame the progress is at least 0.4.
		if (attackerPawn.IsMoving())
		{
			if (attackerPawn.TotalPathProgressionPercent >= dogfightSequence.PathCompletion)
			{
				isPassOver = true;
			}
			else if (attackerPawn.TotalPathProgressionPercent == 0f && attackerPawn.MoveAlongState == PresentationUnit.MoveAlongPathState.None)
			{
				isPassOver = true;
			}
		}
		else
		{
			isPassOver = true;
		}
		if (!isPassOver)
		{
			return;
		}
		dogfightSequence.IsFinished = true;
		// A dying pawn is given to the opposing formation's crash path. A damaged pawn plays Hit
		// only when it is not also dying.
		if ((pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Attacker) != 0)
		{
			defenderAirStrikeFormation.StartCrashPath(attackerPawn);
			attackerPawn.SetAnimationTrigger(AnimationVariableNames.Death, attackerPawn.SubPawns, attackerPawn.SubPawns.Length);
		}
		else if (dogfightSequence.IsDefenderDamaged)
		{
			attackerPawn.SetAnimationTrigger(AnimationVariableNames.Hit, attackerPawn.SubPawns, attackerPawn.SubPawns.Length);
		}
		if ((pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Defender) != 0)
		{
			attackerAirStrikeFormation.StartCrashPath(defenderPawn);
			defenderPawn.SetAnimationTrigger(AnimationVariableNames.Death, defenderPawn.SubPawns, defenderPawn.SubPawns.Length);
		}
		else if (dogfightSequence.IsTargetDamaged)
		{
			defenderPawn.SetAnimationTrigger(AnimationVariableNames.Hit, defenderPawn.SubPawns, defenderPawn.SubPawns.Length);
		}
		// Removes both pairs that FillDogfightSequence registered for materials.
		Presentation.PresentationChoreographyController.RemoveBattlingPairsForMaterials(pawnPair);
		PawnPair mirrorPawnPair = dogfightSequence.MirrorPawnPair;
		Presentation.PresentationChoreographyController.RemoveBattlingPairsForMaterials(mirrorPawnPair);
	}

	/// <summary>
	/// Handles attacker units that no defender was assigned to. The pair has a null AttackerPawn,
	/// so only the attacking unit's pawn reacts. Hit plays at start, and death follows once the 0.5
	/// s delay set in FillDogfightSequence runs out. Counting down by frame time means it finishes
	/// after about 30 frames at 60 fps.
	/// </summary>
	private void UpdateDogfightDelayProgress(ref DogfightSequence dogfightSequence)
	{
		PawnPair pawnPair = dogfightSequence.PawnPair;
		PresentationPawn defenderPawn = pawnPair.DefenderPawn;
		if (!dogfightSequence.IsStarted)
		{
			dogfightSequence.IsStarted = true;
			if (dogfightSequence.IsTargetDamaged)
			{
				defenderPawn.SetAnimationTrigger(AnimationVariableNames.Hit, defenderPawn.SubPawns, defenderPawn.SubPawns.Length);
			}
		}
		dogfightSequence.DelayCompletion -= Time.deltaTime;
		if (dogfightSequence.DelayCompletion <= 0f)
		{
			dogfightSequence.IsFinished = true;
			// Only the Defender flag can be set for these sequences, so the only possible death
			// here is the attacking unit's pawn.
			if (defenderPawn != null && (pawnPair.FatalitiesFlag & PawnPair.PawnPairFatalityFlag.Defender) != 0)
			{
				attackerAirStrikeFormation.StartCrashPath(defenderPawn);
				defenderPawn.SetAnimationTrigger(AnimationVariableNames.Death, defenderPawn.SubPawns, defenderPawn.SubPawns.Length);
			}
		}
	}

	public PresentationAirStrike(AirStrikeReport report)
	{
		AirStrikeGuid = report.AirStrikeGuid;
		// The seed combines the GUID, converted to ulong and truncated to int, with the current
		// turn. The same strike replayed in the same turn therefore gives the same random
		// sequence.
		Random = new System.Random((int)(ulong)AirStrikeGuid + (int)Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.CurrentTurn);
		Attacker = report.Attacker;
		Defender = report.Defender;
		AttackerPosition = new WorldPosition(report.AttackerTileIndex);
		TargetPosition = new WorldPosition(report.DefenderTileIndex);
		// Battle strikes start out waiting for their battle action (see IsWaitingForActionEnd).
		WaitingForBattleAction = report.BattleGUID != SimulationEntityGUID.Zero;
		StrikeScheduled = false;
		orderAirStrikeStartAcknowledge = new OrderAirStrikeStartAcknowledge(AirStrikeGuid, Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
		orderAirStrikeResultAcknowledge = new OrderAirStrikeResultAcknowledge(AirStrikeGuid, Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
		airStrikeData.Initialize();
		audioModulesService = Cyrotor.Framework.Services.GetService<IAudioModulesService>();
		AirStrikeProjectileImpactAction = OnProjectileImpact;
	}

	public override string ToString()
	{
		return "PresentationAirStrike #" + AirStrikeGuid;
	}

	/// <summary>
	/// Re-posts the start acknowledgement stamped with the current local empire index.
	/// </summary>
	public void StartNuclearPreparation()
	{
		orderAirStrikeStartAcknowledge.EmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		SandboxManager.PostOrder(orderAirStrikeStartAcknowledge);
	}

	/// <summary>
	/// Checks the entity GUIDs collected when the attacker formation was built, including any whose
	/// air unit was not found.
	/// </summary>
	public bool ContainsAttackerAirUnitWithGUID(SimulationEntityGUID airUnitGUID)
	{
		return attackerAirStrikeFormation.UnitGUIDs.Contains(airUnitGUID);
	}

	/// <summary>
	/// Per-frame update. Dogfight sequences are advanced first, then both formations update,
	/// attacker before defender.
	/// </summary>
	internal void OnUpdate()
	{
		if (CurrentAirStrikeState <= PresentationAirStrikeStatus.Destroyed || CurrentAirStrikeState >= PresentationAirStrikeStatus.Finished)
		{
			return;
		}
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Dogfight)
		{
			UpdateDogfights();
		}
		attackerAirStrikeFormation.OnUpdate();
		defenderAirStrikeFormation.OnUpdate();
	}

	internal void OnLateUpdate()
	{
		if (CurrentAirStrikeState <= PresentationAirStrikeStatus.Destroyed || CurrentAirStrikeState >= PresentationAirStrikeStatus.Finished)
		{
			return;
		}
		attackerAirStrikeFormation.OnLateUpdate();
		defenderAirStrikeFormation.OnLateUpdate();
	}

	/// <summary>
	/// Routes a report action to its handler. An unknown type throws, and the exception leaves
	/// Synchronize before CurrentActionIndex's action event fires.
	/// </summary>
	private void ExecuteAction(AirStrikeReportAction airStrikeReportAction)
	{
		switch (airStrikeReportAction.Type)
		{
		case AirStrikeReportActionTypes.Loaded:
			OnAirStrikeLoaded(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.Preparation:
			OnAirStrikePreparation(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.JoinPath:
			OnAirStrikeJoinPath(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.MissileStrikeJoinPath:
			OnMissileStrikeJoinPath(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.Dogfight:
			OnAirStrikeDogfight(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.Bombing:
			OnAirStrikeBombing(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.Return:
			OnAirStrikeReturn(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.Result:
			OnAirStrikeResult(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.ResultAcknowledge:
			OnAirStrikeResultAcknowledge(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.NuclearPreparation:
			OnNuclearPreparation(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.WaitForNuclearTrigger:
			OnWaitForNuclearTrigger(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.NuclearTrigger:
			OnNuclearTrigger(airStrikeReportAction);
			break;
		case AirStrikeReportActionTypes.Ended:
			OnAirStrikeEnded(airStrikeReportAction);
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Records the main direction and the defender's city. For non-battle strikes it seeds health
	/// overrides, then acknowledges the start.
	/// </summary>
	private void OnAirStrikeLoaded(AirStrikeReportAction action)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Started;
		AirStrikeMainDirection = action.Direction;
		SimulationEntityGUID mainEntityGUID = Defender.MainEntityGUID;
		PresentationDistrict district = Presentation.PresentationEntityFactoryController.GetDistrict(mainEntityGUID);
		if (district != null)
		{
			cityGUID = district.SettlementGUID;
		}
		else
		{
			cityGUID = SimulationEntityGUID.Zero;
		}
		if (!IsBattleAirStrike)
		{
			int entityInfoCount = action.AirStrikeEntityInfo.Length;
			for (int i = 0; i < entityInfoCount; i++)
			{
				ref AirStrikeReportEntityInfo entityInfo = ref action.AirStrikeEntityInfo[i];
				if (!(entityInfo.EntityGuid == SimulationEntityGUID.Zero))
				{
					PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(entityInfo.EntityGuid);
					// A negative override means none is active (OnProjectileImpact writes -1). An
					// army with an override of -1 takes the reported ratio, for example 0.75,
					// while an army already at 0.5 keeps 0.5.
					if (!(army == null) && !(army.HealthRatioOverride >= 0f))
					{
						army.HealthRatioOverride = (float)entityInfo.HealthRatio;
					}
				}
			}
		}
		orderAirStrikeStartAcknowledge.EmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		SandboxManager.PostOrder(orderAirStrikeStartAcknowledge);
	}

	/// <summary>
	/// Builds and prepares the formation for the action's role; the two roles arrive as separate
	/// actions. Only the defender side plays the city siren.
	/// </summary>
	private void OnAirStrikePreparation(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Preparation;
		if (airStrikeReportAction.Role == BattleGroupRoleType.Attacker)
		{
			attackerAirStrikeFormation = CreatePresentationAirStrikeFormation(airStrikeReportAction);
			attackerAirStrikeFormation.PrepareForAirStrike();
		}
		else if (airStrikeReportAction.Role == BattleGroupRoleType.Defender)
		{
			defenderAirStrikeFormation = CreatePresentationAirStrikeFormation(airStrikeReportAction);
			defenderAirStrikeFormation.PrepareForAirStrike();
			StaticString citySirenPlayed = Cyrotor.Mercury.Audio.AudioEvents.CitySirenPlayed;
			if (!StaticString.IsNullOrEmpty(citySirenPlayed) && cityGUID.IsValid)
			{
				audioModulesService.SendAudioEvent(citySirenPlayed, cityGUID);
			}
		}
		// Only the first matching cursor type is refreshed, so its preview reflects the strike
		// that is now in progress.
		if (Presentation.PresentationCursorController.CurrentCursor is SquadronAirStrikeCursor squadronAirStrikeCursor)
		{
			squadronAirStrikeCursor.ForcePreviewRefresh();
		}
		else if (Presentation.PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor squadronMissileStrikeCursor)
		{
			squadronMissileStrikeCursor.ForcePreviewRefresh();
		}
		else if (Presentation.PresentationCursorController.CurrentCursor is BattleReportExternalSupportCursor battleReportExternalSupportCursor)
		{
			battleReportExternalSupportCursor.ForcePreviewRefresh();
		}
	}

	/// <summary>
	/// Only the attacker formation moves on this action. The stage then waits until the attackers
	/// are in defender range.
	/// </summary>
	private void OnAirStrikeJoinPath(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.AirStrikePath;
		int tileIndex = airStrikeReportAction.AirStrikeTileIndex;
		Direction direction = airStrikeReportAction.Direction;
		attackerAirStrikeFormation.StartAirStrikePath(tileIndex, direction);
	}

	private void OnMissileStrikeJoinPath(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.MissileStrikePath;
		int tileIndex = airStrikeReportAction.AirStrikeTileIndex;
		Direction direction = airStrikeReportAction.Direction;
		attackerAirStrikeFormation.StartMissileStrikePath(tileIndex, direction);
	}

	/// <summary>
	/// Gathers the units for one side. The attacker action must come before the defender action,
	/// because the defender branch builds the sequences from the attacker lists collected so far.
	/// Actions for any other role change only the state.
	/// </summary>
	private void OnAirStrikeDogfight(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Dogfight;
		if (airStrikeReportAction.Role == BattleGroupRoleType.Attacker)
		{
			for (int i = 0; i < airStrikeReportAction.AirStrikeEntityInfo.Length; i++)
			{
				SimulationEntityGUID entityGuid = airStrikeReportAction.AirStrikeEntityInfo[i].EntityGuid;
				// The entity count grows even when no air unit is found, so it can exceed
				// AttackerUnits.Count.
				airStrikeData.AttackerEntityCount++;
				PresentationAirUnit airUnit = attackerAirStrikeFormation.GetAirUnit(entityGuid);
				if (airUnit == null)
				{
					continue;
				}
				airStrikeData.AttackerUnits.Add(airUnit);
				float healthRatio = airUnit.GetHealthRatio();
				// The reported ratio is clamped to 0..1 and compared with the unit's current
				// ratio; an equal ratio puts the unit in neither list. For example, with a current
				// ratio of 0.8, a report of 0.5 marks damage, and -0.2 clamps to 0 and marks
				// destruction.
				float value = Mathf.Clamp01((float)airStrikeReportAction.AirStrikeEntityInfo[i].HealthRatio);
				if (value != healthRatio)
				{
					if (value <= 0f)
					{
						airStrikeData.AttackerUnitsToDestroy.Add(airUnit);
					}
					else
					{
						airStrikeData.AttackerUnitsToDamage.Add(airUnit);
					}
				}
			}
		}
		else
		{
			if (airStrikeReportAction.Role != BattleGroupRoleType.Defender)
			{
				return;
			}
			for (int j = 0; j < airStrikeReportAction.AirStrikeEntityInfo.Length; j++)
			{
				SimulationEntityGUID defenderEntityGuid = airStrikeReportAction.AirStrikeEntityInfo[j].EntityGuid;
				// This count includes entities with no air unit, so it can be larger than
				// DefenderUnits.Count and lowers the number of targets per defender in
				// PrepareDefenderTargets.
				airStrikeData.DefenderEntityCount++;
				PresentationAirUnit defenderAirUnit = defenderAirStrikeFormation.GetAirUnit(defenderEntityGuid);
				if (!(defenderAirUnit == null))
				{
					airStrikeData.DefenderUnits.Add(defenderAirUnit);
					float defenderHealthRatio = defenderAirUnit.GetHealthRatio();
					float reportedHealthRatio = Mathf.Clamp01((float)airStrikeReportAction.AirStrikeEntityInfo[j].HealthRatio);
					if (reportedHealthRatio != defenderHealthRatio)
					{
						if (reportedHealthRatio <= 0f)
						{
							airStrikeData.DefenderUnitsToDestroy.Add(defenderAirUnit);
						}
						else
						{
							airStrikeData.DefenderUnitsToDamage.Add(defenderAirUnit);
						}
					}
				}
			}
			CreateDogfightSequences();
		}
	}

	/// <summary>
	/// For each defender, it builds a flight path, starts the defender on it and computes the
	/// segment data, then adds one path-driven sequence per assigned target. The last target is
	/// flagged because defender damage and death depend on it. A defender with no targets still
	/// flies a path but adds no sequence. Hit attackers left unassigned each get a delay sequence.
	/// </summary>
	private void CreateDogfightSequences()
	{
		PrepareDefenderTargets();
		foreach (KeyValuePair<PresentationAirUnit, List<PresentationAirUnit>> defenderUnitTarget in airStrikeData.DefenderUnitTargets)
		{
			PresentationAirUnit defenderUnit = defenderUnitTarget.Key;
			PresentationPawn mainPawn = defenderUnit.MainPawn;
			List<PresentationAirUnit> targetUnits = defenderUnitTarget.Value;
			CreateDogfightPath(defenderUnitTarget, workingPoints);
			defenderAirStrikeFormation.StartDefensePath(mainPawn, workingPoints);
			ComputeSegmentInfos(workingPoints);
			int targetCount = targetUnits.Count;
			for (int i = 0; i < targetCount; i++)
			{
				DogfightSequence dogfightSequence = default(DogfightSequence);
				bool lastTarget = i == targetCount - 1;
				PresentationAirUnit targetAirUnit = targetUnits[i];
				FillDogfightSequence(defenderUnit, targetAirUnit, lastTarget, ref dogfightSequence);
				dogfightSequences.Add(dogfightSequence);
			}
		}
		int remainingAttackerCount = airStrikeData.RemainingAttackerUnits.Count;
		for (int j = 0; j < remainingAttackerCount; j++)
		{
			PresentationAirUnit airUnit = airStrikeData.RemainingAttackerUnits[j];
			DogfightSequence remainingDogfightSequence = default(DogfightSequence);
			FillDogfightSequence(airUnit, ref remainingDogfightSequence);
			dogfightSequences.Add(remainingDogfightSequence);
		}
	}

	/// <summary>
	/// Splits the attacker units that will be damaged or destroyed among the defenders. Units that
	/// are not hit are never assigned and so get no sequence.
	/// </summary>
	private void PrepareDefenderTargets()
	{
		workingSideSign = 1f;
		workingAttackerUnits.Clear();
		int destroyCount = airStrikeData.AttackerUnitsToDestroy.Count;
		for (int i = 0; i < destroyCount; i++)
		{
			PresentationAirUnit unitToDestroy = airStrikeData.AttackerUnitsToDestroy[i];
			workingAttackerUnits.Add(unitToDestroy);
		}
		int damageCount = airStrikeData.AttackerUnitsToDamage.Count;
		for (int j = 0; j < damageCount; j++)
		{
			PresentationAirUnit unitToDamage = airStrikeData.AttackerUnitsToDamage[j];
			workingAttackerUnits.Add(unitToDamage);
		}
		int attackerCount = workingAttackerUnits.Count;
		// Sorting by local x gives each defender a contiguous group of neighbouring attackers.
		workingAttackerUnits.Sort(CompareSide);
		int defenderCount = airStrikeData.DefenderEntityCount;
		if (AirStrikeDebug.GetCheat(AirStrikeCheatType.SpreadDogfightTargetsEvenly))
		{
			defenderCount = airStrikeData.DefenderUnits.Count;
		}
		// For example, 5 attackers and 2 defender entities give ceil(2.5) = 3, so the first
		// defender takes the 3 leftmost and the second takes 2. With 4 entities but only 2 units
		// found, it gives ceil(5/4) = 2, so 4 are assigned and 1 is left over.
		int targetsPerDefender = Mathf.CeilToInt((float)attackerCount / (float)defenderCount);
		int defenderUnitCount = airStrikeData.DefenderUnits.Count;
		for (int k = 0; k < defenderUnitCount; k++)
		{
			PresentationAirUnit defenderUnit = airStrikeData.DefenderUnits[k];
			List<PresentationAirUnit> defenderTargets = new List<PresentationAirUnit>();
			// Dictionary.Add requires each defender unit to appear only once in DefenderUnits.
			airStrikeData.DefenderUnitTargets.Add(defenderUnit, defenderTargets);
			for (int l = 0; l < targetsPerDefender; l++)
			{
				if (workingAttackerUnits.Count > 0)
				{
					defenderTargets.Add(workingAttackerUnits[0]);
					workingAttackerUnits.RemoveAt(0);
				}
			}
			// Targets are ordered by local z, so a defender meets them in depth order along its
			// pass.
			defenderTargets.Sort(CompareDepth);
		}
		if (workingAttackerUnits.Count <= 0)
		{
			return;
		}
		// Leftovers keep their side order when moved into RemainingAttackerUnits.
		int leftoverAttackerCount = workingAttackerUnits.Count;
		for (int m = 0; m < leftoverAttackerCount; m++)
		{
			airStrikeData.RemainingAttackerUnits.Add(workingAttackerUnits[0]);
			workingAttackerUnits.RemoveAt(0);
		}
	}

	/// <summary>
	/// Builds a five-point pass into smoothPoints. The points are an out-of-sight entry, a run-in,
	/// a fire point, a run-out and an out-of-sight exit, laid along the pass direction, raised at
	/// both ends and pushed sideways by the alternating side sign. The points are then adjusted to
	/// the target's world position and smoothed.
	/// </summary>
	private void CreateDogfightPath(KeyValuePair<PresentationAirUnit, List<PresentationAirUnit>> defenderUnitTarget, List<Vector3> smoothPoints)
	{
		List<PresentationAirUnit> targetUnits = defenderUnitTarget.Value;
		float lengthBeforeFire = Presentation.PresentationChoreographyController.AirStrikeLengthBeforeFire;
		float lengthAfterFire = Presentation.PresentationChoreographyController.AirStrikeLengthAfterFire;
		float sideOffset = 0f;
		float outOfSightSideLength = 0f;
		int targetCount = targetUnits.Count;
		Vector3 position;
		Vector3 passDirection;
		// With two or more targets, the pass runs over their midpoint, from the first target
		// toward the last, with doubled lead-in and lead-out and no side offset. A single target,
		// or the first attacker unit when there are none, uses its own position, its reversed
		// facing and half its radius as the offset.
		if (targetCount >= 2)
		{
			PresentationPawn firstMainPawn = targetUnits[0].MainPawn;
			PresentationPawn lastMainPawn = targetUnits[targetCount - 1].MainPawn;
			position = (firstMainPawn.transform.position + lastMainPawn.transform.position) / 2f;
			passDirection = lastMainPawn.transform.position - firstMainPawn.transform.position;
			passDirection.y = 0f;
			passDirection.Normalize();
			lengthBeforeFire *= 2f;
			lengthAfterFire *= 2f;
		}
		else if (targetCount > 0)
		{
			PresentationPawn singleTargetPawn = targetUnits[0].MainPawn;
			position = singleTargetPawn.transform.position;
			passDirection = -singleTargetPawn.transform.forward;
			passDirection.y = 0f;
			passDirection.Normalize();
			sideOffset = singleTargetPawn.HalfRadius;
		}
		else
		{
			PresentationPawn attackerMainPawn = airStrikeData.AttackerUnits[0].MainPawn;
			position = attackerMainPawn.transform.position;
			passDirection = -attackerMainPawn.transform.forward;
			passDirection.y = 0f;
			passDirection.Normalize();
			sideOffset = attackerMainPawn.HalfRadius;
		}
		// Flips before use, so the first defender after a reset gets -1.
		workingSideSign *= -1f;
		// Turning the flat pass direction 90 degrees about the up axis gives the sideways axis
		// used for the offsets.
		Vector3 sideDirection = Quaternion.AngleAxis(90f, Vector3.up) * passDirection;
		sideDirection.Normalize();
		Vector3 mainDirectionXZ = HexagonExtension.ToVector2(AirStrikeMainDirection).ToXZVector3();
		mainDirectionXZ.Normalize();
		// The pass centre moves ahead along the strike's main direction by the anticipation
		// distance.
		position += mainDirectionXZ * Presentation.PresentationChoreographyController.AirStrikeAnticipationDistance;
		smoothPoints.Clear();
		Vector3 firePoint = position;
		// The offsets accumulate. With an offset of 1 and sign -1, the fire point sits 1 unit to
		// the side and the run-in and run-out sit 2 units out. The out-of-sight ends add their own
		// side lengths and the patrol height.
		firePoint += sideDirection * workingSideSign * sideOffset;
		Vector3 runInPoint = firePoint - passDirection * lengthBeforeFire;
		runInPoint += sideDirection * workingSideSign * sideOffset;
		Vector3 outOfSightPoint = runInPoint - passDirection * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight;
		outOfSightSideLength = Presentation.PresentationChoreographyController.AirTakeOffOutOfSightSideLength;
		outOfSightPoint += sideDirection * workingSideSign * outOfSightSideLength;
		smoothPoints.Add(outOfSightPoint);
		smoothPoints.Add(runInPoint);
		smoothPoints.Add(firePoint);
		Vector3 runOutPoint = firePoint + passDirection * lengthAfterFire;
		runOutPoint += sideDirection * workingSideSign * sideOffset;
		smoothPoints.Add(runOutPoint);
		outOfSightPoint = runOutPoint + passDirection * Presentation.PresentationChoreographyController.AirTakeOffOutOfSightLength + Vector3.up * Presentation.PresentationChoreographyController.AirPatrollingHeight;
		outOfSightSideLength = Presentation.PresentationChoreographyController.AirTakeOffOutOfSightSideBigLength;
		outOfSightPoint += sideDirection * workingSideSign * outOfSightSideLength;
		smoothPoints.Add(outOfSightPoint);
		Vector3 targetWorldPosition = TargetPosition.ToVector3();
		Presentation.PresentationWorldController.UnifyPositionsCyclicity(targetWorldPosition, smoothPoints);
		Presentation.PresentationChoreographyController.SmoothCurve(smoothPoints);
	}

	/// <summary>
	/// Turns consecutive points into segments with an unnormalized direction, a length, the signed
	/// turn about the up axis from the previous segment (0 for the first), and first and last
	/// flags. For example, the points (0,0,0), (0,0,10) and (10,0,10) give two segments of length
	/// 10, a total of 20, and a second DeltaAngle of 90.
	/// </summary>
	private void ComputeSegmentInfos(List<Vector3> smoothPoints)
	{
		workingTotalPathLength = 0f;
		// The array is sized from the final list, so it follows whatever point count smoothing
		// leaves; at least two points are needed.
		workingSegmentInfos = new MovementAnimationStateMachine.PathSegmentInfo[smoothPoints.Count - 1];
		for (int i = 0; i < workingSegmentInfos.Length; i++)
		{
			MovementAnimationStateMachine.PathSegmentInfo pathSegmentInfo = new MovementAnimationStateMachine.PathSegmentInfo
			{
				IsFirstSegment = (i == 0),
				IsLastSegment = (i == workingSegmentInfos.Length - 1),
				PointStart = smoothPoints[i],
				PointEnd = smoothPoints[i + 1]
			};
			pathSegmentInfo.Direction = pathSegmentInfo.PointEnd - pathSegmentInfo.PointStart;
			pathSegmentInfo.Length = pathSegmentInfo.Direction.magnitude;
			workingTotalPathLength += pathSegmentInfo.Length;
			if (i == 0)
			{
				pathSegmentInfo.DeltaAngle = 0f;
			}
			else
			{
				Vector3 direction = workingSegmentInfos[i - 1].Direction;
				pathSegmentInfo.DeltaAngle = Vector3.SignedAngle(direction, pathSegmentInfo.Direction, Vector3.up);
			}
			workingSegmentInfos[i] = pathSegmentInfo;
		}
	}

	/// <summary>
	/// Sets up one pass of a defender against one target. It decides hits and deaths, registers the
	/// pawn pair both ways for materials, and works out how far along the defender's path the pass
	/// should resolve.
	/// </summary>
	private void FillDogfightSequence(PresentationAirUnit defenderAirUnit, PresentationAirUnit targetAirUnit, bool lastTarget, ref DogfightSequence dogfightSequence)
	{
		bool defenderDies = false;
		bool targetDies = false;
		dogfightSequence.IsStarted = false;
		dogfightSequence.IsFinished = false;
		// A damaged defender shows damage on every pass except its last, and a destroyed defender
		// dies only on its last pass. A damaged defender with a single target therefore shows no
		// damage.
		if (airStrikeData.DefenderUnitsToDamage.Contains(defenderAirUnit) && !lastTarget)
		{
			dogfightSequence.IsDefenderDamaged = true;
		}
		else if (airStrikeData.DefenderUnitsToDestroy.Contains(defenderAirUnit) && lastTarget)
		{
			dogfightSequence.IsDefenderDamaged = true;
			defenderDies = true;
		}
		else
		{
			dogfightSequence.IsDefenderDamaged = false;
		}
		if (airStrikeData.AttackerUnitsToDamage.Contains(targetAirUnit))
		{
			dogfightSequence.IsTargetDamaged = true;
		}
		else if (airStrikeData.AttackerUnitsToDestroy.Contains(targetAirUnit))
		{
			dogfightSequence.IsTargetDamaged = true;
			targetDies = true;
		}
		else
		{
			dogfightSequence.IsTargetDamaged = false;
		}
		PresentationPawn defenderPawn = defenderAirUnit.MainPawn;
		PresentationPawn targetPawn = targetAirUnit.MainPawn;
		PawnPair pawnPair = new PawnPair(defenderPawn, targetPawn);
		Presentation.PresentationChoreographyController.AddBattlingPairsForMaterials(pawnPair);
		PawnPair mirrorPawnPair = new PawnPair(targetPawn, defenderPawn);
		Presentation.PresentationChoreographyController.AddBattlingPairsForMaterials(mirrorPawnPair);
		dogfightSequence.PawnPair = pawnPair;
		dogfightSequence.MirrorPawnPair = mirrorPawnPair;
		// The defender unit's death sets the Attacker flag and the target's death sets the
		// Defender flag, matching the pawn order in the pair.
		if (!(defenderDies || targetDies))
		{
			pawnPair.FatalitiesFlag = PawnPair.PawnPairFatalityFlag.None;
		}
		else
		{
			pawnPair.FatalitiesFlag |= defenderDies ? PawnPair.PawnPairFatalityFlag.Attacker : PawnPair.PawnPairFatalityFlag.None;
			pawnPair.FatalitiesFlag |= targetDies ? PawnPair.PawnPairFatalityFlag.Defender : PawnPair.PawnPairFatalityFlag.None;
		}
		// Finds the segment whose start point is closest to the target. End points are not
		// compared, so the final point is never chosen.
		Vector3 position = targetPawn.transform.position;
		int nearestSegmentIndex = -1;
		float nearestSqrDistance = float.MaxValue;
		int segmentCount = workingSegmentInfos.Length;
		for (int i = 0; i < segmentCount; i++)
		{
			float sqrDistance = Vector3.SqrMagnitude(position - workingSegmentInfos[i].PointStart);
			if (nearestSqrDistance > sqrDistance)
			{
				nearestSqrDistance = sqrDistance;
				nearestSegmentIndex = i;
			}
		}
		Vector3 direction = workingSegmentInfos[nearestSegmentIndex].Direction;
		Vector3 lhs = position - workingSegmentInfos[nearestSegmentIndex].PointStart;
		float projectedLength = 0f;
		_ = Vector3.zero;
		Vector3 projection = Vector3.Project(lhs, direction);
		// A projection along the segment direction adds its length. A backward projection
		// subtracts it, except on the first segment, where it stays 0.
		if (Vector3.Dot(direction, projection) > 0f)
		{
			projectedLength = projection.magnitude;
			_ = workingPoints[nearestSegmentIndex] + projection;
		}
		else if (nearestSegmentIndex > 0)
		{
			projectedLength = 0f - projection.magnitude;
			_ = workingPoints[nearestSegmentIndex - 1] + projection;
		}
		// Path distance to the target is the earlier segment lengths plus the projection, minus
		// the fight distance, over the total length. For example, with segments of 10 and 10, a
		// projection of 4 on the second segment and a fight distance of 3, the result is (10 + 4 -
		// 3) / 20 = 0.55.
		float value = 0f;
		for (int j = 0; j < nearestSegmentIndex; j++)
		{
			value += workingSegmentInfos[j].Length;
		}
		value += projectedLength;
		float airStrikeFightDistance = Presentation.PresentationChoreographyController.AirStrikeFightDistance;
		value -= airStrikeFightDistance;
		// Non-positive distances become the smallest positive float, so the pass resolves as soon
		// as the defender has any progress.
		if (value <= 0f)
		{
			value = float.Epsilon;
		}
		value /= workingTotalPathLength;
		dogfightSequence.PathCompletion = value;
		dogfightSequence.SequenceType = DogfightSequence.SequenceProgressType.PathProgress;
	}

	/// <summary>
	/// Sets up a sequence for an attacker unit with no defender. It uses a fixed delay instead of a
	/// path and registers no material pairs, and since defenderDies stays false, only the Defender
	/// flag can be set.
	/// </summary>
	private void FillDogfightSequence(PresentationAirUnit targetAirUnit, ref DogfightSequence dogfightSequence)
	{
		bool defenderDies = false;
		bool targetDies = false;
		dogfightSequence.IsStarted = false;
		dogfightSequence.IsFinished = false;
		if (airStrikeData.AttackerUnitsToDamage.Contains(targetAirUnit))
		{
			dogfightSequence.IsTargetDamaged = true;
		}
		else if (airStrikeData.AttackerUnitsToDestroy.Contains(targetAirUnit))
		{
			dogfightSequence.IsTargetDamaged = true;
			targetDies = true;
		}
		else
		{
			dogfightSequence.IsTargetDamaged = false;
		}
		PresentationPawn mainPawn = targetAirUnit.MainPawn;
		PawnPair pawnPair = new PawnPair(null, mainPawn);
		dogfightSequence.PawnPair = pawnPair;
		if (!(defenderDies || targetDies))
		{
			pawnPair.FatalitiesFlag = PawnPair.PawnPairFatalityFlag.None;
		}
		else
		{
			pawnPair.FatalitiesFlag |= defenderDies ? PawnPair.PawnPairFatalityFlag.Attacker : PawnPair.PawnPairFatalityFlag.None;
			pawnPair.FatalitiesFlag |= targetDies ? PawnPair.PawnPairFatalityFlag.Defender : PawnPair.PawnPairFatalityFlag.None;
		}
		float delayCompletion = 0.5f;
		dogfightSequence.DelayCompletion = delayCompletion;
		dogfightSequence.SequenceType = DogfightSequence.SequenceProgressType.DelayProgress;
	}

	/// <summary>
	/// Orders attacker units by their main pawn's local x, ascending.
	/// </summary>
	private int CompareSide(PresentationAirUnit unitA, PresentationAirUnit unitB)
	{
		PresentationPawn mainPawnA = unitA.MainPawn;
		PresentationPawn mainPawnB = unitB.MainPawn;
		return mainPawnA.transform.localPosition.x.CompareTo(mainPawnB.transform.localPosition.x);
	}

	/// <summary>
	/// Orders attacker units by their main pawn's local z, ascending.
	/// </summary>
	private int CompareDepth(PresentationAirUnit unitA, PresentationAirUnit unitB)
	{
		PresentationPawn mainPawnA = unitA.MainPawn;
		PresentationPawn mainPawnB = unitB.MainPawn;
		return mainPawnA.transform.localPosition.z.CompareTo(mainPawnB.transform.localPosition.z);
	}

	/// <summary>
	/// True while at least one sequence has not finished; this holds the Dogfight stage.
	/// </summary>
	private bool IsAnyDogfight()
	{
		int count = dogfightSequences.Count;
		for (int i = 0; i < count; i++)
		{
			if (!dogfightSequences[i].IsFinished)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Advances the playback. A finished strike or a report no longer in the snapshot is destroyed
	/// instead. Otherwise actions run one after another until the report runs out or a stage must
	/// wait, so a single call can run several actions. For example, from -1 it runs Loaded and
	/// Preparation, then stops while the formations prepare.
	/// </summary>
	public void Synchronize()
	{
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Finished)
		{
			Destroy();
			return;
		}
		if (!Cyrotor.Mercury.Interop.Snapshots.AirStrikeReportSnapshot.PresentationData.TryGetAirStrikeReport(AirStrikeGuid, out airStrikeReport))
		{
			Destroy();
			return;
		}
		for (bool isWaiting = IsWaitingForActionEnd(); CurrentActionIndex < airStrikeReport.AirStrikeActionCount - 1 && !isWaiting; isWaiting = IsWaitingForActionEnd())
		{
			AirStrikeReportAction airStrikeReportAction = airStrikeReport[CurrentActionIndex + 1];
			CurrentActionIndex++;
			ExecuteAction(airStrikeReportAction);
			this.ActionExecuted?.Invoke(this);
		}
	}

	/// <summary>
	/// Says whether the current stage is still playing and must hold back the next action; each
	/// state has its own conditions.
	/// </summary>
	public bool IsWaitingForActionEnd()
	{
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Destroyed)
		{
			return false;
		}
		// Preparation waits only once both formations exist, so after the first side prepares, the
		// other side's preparation runs at once. A battle order index of 0 is not checked.
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Preparation && attackerAirStrikeFormation != null && defenderAirStrikeFormation != null)
		{
			if (attackerAirStrikeFormation.IsPreparingAirStrike())
			{
				return true;
			}
			if (defenderAirStrikeFormation.IsPreparingAirStrike())
			{
				return true;
			}
			if (WaitingForBattleAction)
			{
				return true;
			}
			int battleOrderIndex = airStrikeReport.BattleOrderIndex;
			if (battleOrderIndex > 0 && Cyrotor.Mercury.Interop.Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[battleOrderIndex].BattleOrderStatus == BattleOrderStatus.PreBattle)
			{
				return true;
			}
		}
		// The nuclear stage also waits while a camera sequence holds the lock.
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.NuclearStrike)
		{
			if (attackerAirStrikeFormation.IsPreparingAirStrike())
			{
				return true;
			}
			if (IsCameraSequenceLocking())
			{
				return true;
			}
		}
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.AirStrikePath && !attackerAirStrikeFormation.IsInDefenderRange())
		{
			return true;
		}
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Dogfight)
		{
			if (IsAnyDogfight())
			{
				return true;
			}
			if (defenderAirStrikeFormation.IsFinishingDefense())
			{
				return true;
			}
			if (attackerAirStrikeFormation.IsFinishingDogfight())
			{
				return true;
			}
		}
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Bombing && attackerAirStrikeFormation.IsFinishingAirStrike())
		{
			return true;
		}
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.Return && attackerAirStrikeFormation.IsReturningAirStrike())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets the lock read by the NuclearStrike wait check.
	/// </summary>
	public void LockByCameraSequence(bool locked)
	{
		lockedByCameraSequence = locked;
	}

	public void SkipMissileTakeOff()
	{
		skipMissileTakeOff = true;
	}

	private bool IsCameraSequenceLocking()
	{
		return lockedByCameraSequence;
	}

	/// <summary>
	/// Only changes the state. Its action's entity data is read later by OnProjectileImpact.
	/// </summary>
	private void OnAirStrikeBombing(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Bombing;
	}

	private void OnAirStrikeReturn(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Return;
		if (airStrikeReportAction.Role == BattleGroupRoleType.Attacker)
		{
			attackerAirStrikeFormation.EndAirStrike();
		}
		else if (airStrikeReportAction.Role == BattleGroupRoleType.Defender)
		{
			defenderAirStrikeFormation.EndAirStrike();
		}
	}

	/// <summary>
	/// The WaitForNuclearStrike check must happen before the state is overwritten. A result that
	/// arrives there cancels the patrol's pending nuclear strike. The squadron is then unlocked and
	/// released, and the defender role acknowledges the result.
	/// </summary>
	private void OnAirStrikeResult(AirStrikeReportAction airStrikeReportAction)
	{
		if (CurrentAirStrikeState == PresentationAirStrikeStatus.WaitForNuclearStrike && Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(Attacker.MainEntityGUID, out var patrol))
		{
			patrol.CancelNuclearStrike();
		}
		CurrentAirStrikeState = PresentationAirStrikeStatus.Result;
		PresentationSquadron squadron = Presentation.PresentationEntityFactoryController.GetSquadron(Attacker.MainEntityGUID);
		if (squadron != null && squadron.IsLockedByAirStrike)
		{
			squadron.IsLockedByAirStrike = false;
			Presentation.PresentationEntityFactoryController.ReleaseSquadronIfNeeded(Attacker.MainEntityGUID);
		}
		if (airStrikeReportAction.Role == BattleGroupRoleType.Defender)
		{
			orderAirStrikeResultAcknowledge.EmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			SandboxManager.PostOrder(orderAirStrikeResultAcknowledge);
		}
	}

	private void OnAirStrikeResultAcknowledge(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.ResultAcknowledge;
	}

	/// <summary>
	/// Like OnAirStrikePreparation, but without the siren or the cursor refresh. It uses the same
	/// Preparation state and wait rules.
	/// </summary>
	private void OnNuclearPreparation(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Preparation;
		if (airStrikeReportAction.Role == BattleGroupRoleType.Attacker)
		{
			attackerAirStrikeFormation = CreatePresentationAirStrikeFormation(airStrikeReportAction);
			attackerAirStrikeFormation.PrepareForAirStrike();
		}
		else if (airStrikeReportAction.Role == BattleGroupRoleType.Defender)
		{
			defenderAirStrikeFormation = CreatePresentationAirStrikeFormation(airStrikeReportAction);
			defenderAirStrikeFormation.PrepareForAirStrike();
		}
	}

	private void OnWaitForNuclearTrigger(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.WaitForNuclearStrike;
	}

	/// <summary>
	/// Launches the take-off and siren only if the attacker's tile is visible and take-off was not
	/// skipped. Otherwise only the state changes.
	/// </summary>
	private void OnNuclearTrigger(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.NuclearStrike;
		int tileIndex = airStrikeReportAction.AirStrikeTileIndex;
		Direction direction = airStrikeReportAction.Direction;
		if (Presentation.PresentationVisibilityController.IsTileVisible(AttackerPosition) && !skipMissileTakeOff)
		{
			attackerAirStrikeFormation.StartNuclearStrikeTakeOff(tileIndex, direction);
			StaticString citySirenPlayed = Cyrotor.Mercury.Audio.AudioEvents.CitySirenPlayed;
			if (!StaticString.IsNullOrEmpty(citySirenPlayed) && cityGUID.IsValid)
			{
				audioModulesService.SendAudioEvent(citySirenPlayed, cityGUID);
			}
		}
	}

	/// <summary>
	/// Finished stops the per-frame updates, and the next Synchronize destroys this instance. The
	/// patrol goes back to patrolling and the city siren stops.
	/// </summary>
	private void OnAirStrikeEnded(AirStrikeReportAction airStrikeReportAction)
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Finished;
		if (Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(Attacker.MainEntityGUID, out var patrol))
		{
			patrol.CurrentStatus = PresentationAirFormation.Status.Patrolling;
		}
		StaticString citySirenStopped = Cyrotor.Mercury.Audio.AudioEvents.CitySirenStopped;
		if (!StaticString.IsNullOrEmpty(citySirenStopped) && cityGUID.IsValid)
		{
			audioModulesService.SendAudioEvent(citySirenStopped, cityGUID);
		}
	}

	/// <summary>
	/// Releases both formations, drops the impact delegate and clears the GUID. The Destroyed state
	/// keeps OnUpdate and OnLateUpdate idle.
	/// </summary>
	private void Destroy()
	{
		CurrentAirStrikeState = PresentationAirStrikeStatus.Destroyed;
		attackerAirStrikeFormation.Release();
		attackerAirStrikeFormation = null;
		defenderAirStrikeFormation.Release();
		defenderAirStrikeFormation = null;
		AirStrikeProjectileImpactAction = null;
		AirStrikeGuid = SimulationEntityGUID.Zero;
	}

	/// <summary>
	/// Groups the action's entities into one air formation per squadron GUID and records every
	/// entity GUID. Entities with an invalid squadron are skipped entirely. For example, squadrons
	/// A, A, B give two formations: A holds 2 entities and B holds 1, and UnitGUIDs gets all three.
	/// </summary>
	private PresentationAirStrikeFormation CreatePresentationAirStrikeFormation(AirStrikeReportAction airStrikeReportAction)
	{
		PresentationAirStrikeFormation presentationAirStrikeFormation = new PresentationAirStrikeFormation();
		presentationAirStrikeFormation.EmpireIndex = airStrikeReportAction.EmpireIndex;
		presentationAirStrikeFormation.Role = airStrikeReportAction.Role;
		presentationAirStrikeFormation.AirFormations.Clear();
		int entityInfoCount = airStrikeReportAction.AirStrikeEntityInfo.Length;
		for (int i = 0; i < entityInfoCount; i++)
		{
			SimulationEntityGUID squadronGuid = airStrikeReportAction.AirStrikeEntityInfo[i].SquadronGuid;
			if (!squadronGuid.IsValid)
			{
				continue;
			}
			int formationIndex = -1;
			int count = presentationAirStrikeFormation.AirFormations.Count;
			// A linear search finds an existing formation for this squadron; a new one starts as
			// Striking with the action's direction.
			for (int j = 0; j < count; j++)
			{
				if (presentationAirStrikeFormation.AirFormations[j].SquadronGuid == squadronGuid)
				{
					formationIndex = j;
					break;
				}
			}
			PresentationAirFormation presentationAirFormation = null;
			if (formationIndex == -1)
			{
				presentationAirFormation = new PresentationAirFormation(squadronGuid);
				presentationAirFormation.CurrentStatus = PresentationAirFormation.Status.Striking;
				presentationAirFormation.MainDirection = airStrikeReportAction.Direction;
				presentationAirStrikeFormation.AirFormations.Add(presentationAirFormation);
			}
			else
			{
				presentationAirFormation = presentationAirStrikeFormation.AirFormations[formationIndex];
			}
			presentationAirFormation.AddAirStrikeEntity(airStrikeReportAction.AirStrikeEntityInfo[i]);
			presentationAirStrikeFormation.UnitGUIDs.Add(airStrikeReportAction.AirStrikeEntityInfo[i].EntityGuid);
		}
		return presentationAirStrikeFormation;
	}

	/// <summary>
	/// Acknowledges the result on impact. A strike tied to a live battle passes the stored battle
	/// action to it by reference and stops there. Otherwise the health overrides are updated from
	/// the first Bombing action's entities.
	/// </summary>
	private void OnProjectileImpact()
	{
		orderAirStrikeResultAcknowledge.EmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		SandboxManager.PostOrder(orderAirStrikeResultAcknowledge);
		PresentationBattle battle;
		Presentation.PresentationBattleReportController.TryGetBattle(airStrikeReport.BattleGUID, out battle);
		if (battle != null)
		{
			battle.OnStrikeHit(ref AirStrikeBattleReportAction);
			return;
		}
		int bombingActionIndex = -1;
		int actionCount = airStrikeReport.AirStrikeActionCount;
		for (int i = 0; i < actionCount; i++)
		{
			if (airStrikeReport[i].Type == AirStrikeReportActionTypes.Bombing)
			{
				bombingActionIndex = i;
				break;
			}
		}
		int entityInfoCount = (bombingActionIndex >= 0) ? airStrikeReport[bombingActionIndex].AirStrikeEntityInfo.Length : 0;
		for (int j = 0; j < entityInfoCount; j++)
		{
			ref AirStrikeReportEntityInfo entityInfo = ref airStrikeReport[bombingActionIndex].AirStrikeEntityInfo[j];
			PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(entityInfo.EntityGuid);
			if (!(army == null))
			{
				// A reported ratio equal to the army's current health clears the override to -1. A
				// different one is shown instead, so an army at 0.6 with a report of 0.4 displays
				// 0.4. With no Bombing action, no army changes.
				if (army.ArmyInfo.HealthRatio == entityInfo.HealthRatio)
				{
					army.HealthRatioOverride = -1f;
				}
				else
				{
					army.HealthRatioOverride = (float)entityInfo.HealthRatio;
				}
			}
		}
	}
}
