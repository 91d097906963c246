/*
 * Groups the air formations of one side of an air strike, with its role, empire index and unit
 * GUIDs, and fans each strike phase out to them. Some calls act on the stored formations directly.
 * PrepareForAirStrike, StartNuclearStrikeTakeOff, the defender branch of EndAirStrike and
 * IsPreparingAirStrike instead look each squadron GUID up again in the patrol controller and act
 * on the formation found there, skipping squadrons it no longer holds. Steps limited to one side
 * test Role, so on the other side they do nothing or return false. The state queries return true
 * as soon as any formation reports that state.
 */
namespace Cyrotor.Mercury.Presentation
{
	using System.Collections.Generic;
	using Cyrotor;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Data.World;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.Terrain;
	using Hexagon;
	using UnityEngine;

	public class PresentationAirStrikeFormation
	{
		public BattleGroupRoleType Role;
		public int EmpireIndex;
		public List<PresentationAirFormation> AirFormations = new List<PresentationAirFormation>();
		public List<SimulationEntityGUID> UnitGUIDs = new List<SimulationEntityGUID>();

		/// <summary>
		/// The stored formation and the one found in the patrol controller may be different
		/// objects; MainDirection is copied across before PrepareForAirStrike runs, and the role
		/// and this group's UnitGUIDs are passed along.
		/// </summary>
		internal void PrepareForAirStrike()
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				var airFormation = AirFormations[i];
				var squadronGuid = airFormation.SquadronGuid;
				Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(squadronGuid, out var presentationAirFormation);
				if (presentationAirFormation != null)
				{
					presentationAirFormation.MainDirection = airFormation.MainDirection;
					presentationAirFormation.PrepareForAirStrike(Role, UnitGUIDs);
				}
			}
		}

		/// <summary>
		/// The path starts call the stored formations directly, with no patrol controller lookup.
		/// </summary>
		internal void StartAirStrikePath(int targetTile, Direction direction)
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].JoinAirStrikePath(targetTile, direction);
			}
		}
		internal void StartMissileStrikePath(int targetTile, Direction direction)
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].StartMissileStrikePath(targetTile, direction);
			}
		}

		internal void StartNuclearStrikeTakeOff(int targetTile, Direction direction)
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				var airFormation = AirFormations[i];
				var squadronGuid = airFormation.SquadronGuid;
				Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(squadronGuid, out var presentationAirFormation);
				if (presentationAirFormation != null)
				{
					presentationAirFormation.StartNuclearStrikeTakeOff(targetTile, direction);
				}
			}
		}

		/// <summary>
		/// Returns the unit from the first formation that holds the GUID, or null when none does.
		/// </summary>
		internal PresentationAirUnit GetAirUnit(SimulationEntityGUID entityGuid)
		{
			PresentationAirUnit presentationAirUnit = null;
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				if (this.AirFormations[i].TryGetAirUnit(entityGuid, out presentationAirUnit))
					return presentationAirUnit;
			}
			return null;
		}

		/// <summary>
		/// Only an attacker group drops bombs; on any other role the call does nothing.
		/// </summary>
		internal void LaunchBomb()
		{
			if (Role == BattleGroupRoleType.Attacker)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					AirFormations[i].LaunchBomb();
				}
			}
		}

		/// <summary>
		/// Attackers land through their stored formations, while defenders are looked up in the
		/// patrol controller and sent back to patrolling; any other role does nothing.
		/// </summary>
		internal void EndAirStrike()
		{
			if (Role == BattleGroupRoleType.Attacker)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					AirFormations[i].LandAfterAirStrike();
				}
			}
			else if (Role == BattleGroupRoleType.Defender)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					var airFormation = AirFormations[i];
					var squadronGuid = airFormation.SquadronGuid;
					Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(squadronGuid, out var presentationAirFormation);
					if (presentationAirFormation != null)
					{
						presentationAirFormation.PatrolAfterAirStrike();
					}
				}
			}
		}

		internal void StartCrashPath(PresentationPawn pawn)
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].StartCrashPath(pawn);
			}
		}

		internal void StartDefensePath(PresentationPawn pawn, List<Vector3> defensePath)
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].StartDefensePath(pawn, defensePath);
			}
		}

		/// <summary>
		/// Releases each formation and then empties the list, so a second call finds nothing to
		/// release; Role, EmpireIndex and UnitGUIDs are kept.
		/// </summary>
		internal void Release()
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].Release();
			}
			AirFormations.Clear();
		}

		/// <summary>
		/// Has no role check: true while any squadron's formation in the patrol controller is still
		/// preparing for the units in UnitGUIDs. A squadron missing from the controller counts as
		/// not preparing, so with two squadrons where only the second is preparing, the loop
		/// returns true on the second.
		/// </summary>
		internal bool IsPreparingAirStrike()
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				var airFormation = AirFormations[i];
				var squadronGuid = airFormation.SquadronGuid;
				Presentation.PresentationAirPatrolController.TryGetPresentationAirFormation(squadronGuid, out var presentationAirFormation);
				if (presentationAirFormation != null && presentationAirFormation.IsPreparingAirStrike(UnitGUIDs))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Attacker groups only: null list entries are skipped, and a defender group always returns
		/// false.
		/// </summary>
		internal bool IsInDefenderRange()
		{
			if (Role == BattleGroupRoleType.Attacker)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					var airFormation = AirFormations[i];
					if (airFormation != null && airFormation.IsInDefenderRange())
						return true;
				}
			}
			return false;
		}

		internal bool IsFinishingDogfight()
		{
			if (Role == BattleGroupRoleType.Attacker)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					var airFormation = AirFormations[i];
					if (airFormation != null && airFormation.IsFinishingDogfight())
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Defender-side counterpart of the attacker queries; an attacker group always returns
		/// false.
		/// </summary>
		internal bool IsFinishingDefense()
		{
			if (Role == BattleGroupRoleType.Defender)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					var airFormation = AirFormations[i];
					if (airFormation != null && airFormation.IsFinishingDefense())
						return true;
				}
			}
			return false;
		}

		internal bool IsFinishingAirStrike()
		{
			if (Role == BattleGroupRoleType.Attacker)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					var airFormation = AirFormations[i];
					if (airFormation != null && airFormation.IsFinishingAirStrike())
						return true;
				}
			}
			return false;
		}
		internal bool IsReturningAirStrike()
		{
			if (Role == BattleGroupRoleType.Attacker)
			{
				for (int i = 0, count = AirFormations.Count; i < count; i++)
				{
					var airFormation = AirFormations[i];
					if (airFormation != null && airFormation.IsReturningAirStrike())
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Forwards the frame update to each stored formation, with no role check.
		/// </summary>
		internal void OnUpdate()
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].OnUpdate();
			}
		}
		internal void OnLateUpdate()
		{
			for (int i = 0, count = AirFormations.Count; i < count; i++)
			{
				AirFormations[i].OnLateUpdate();
			}
		}
	}
}
