using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using System.Collections.Generic;
using System.Linq;

namespace Cyrotor.Mercury.Presentation
{
	using Simulation;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Per-side battle state; being a struct, copies do not share the boolean flags, although the
	/// lists stay shared references.
	/// </summary>
	public struct PresentationBattleContender
	{
		/// <summary>
		/// Everyone has confirmed the start of battle.
		/// Until state is turned past 'WaitForEveryoneToConfirmReadiness', the following is still false.
		/// </summary>
		public bool HasConfirmed;

		/// <summary>
		/// Has the deployment phase ended for those unit
		/// </summary>
		public bool DeploymentEnded;

		/// <summary>
		/// For local player, it means that he agreed to continue Siegin for the next turn.
		/// </summary>
		public bool WantToContinueSieging;

		public bool WantsAutoResolve;

		public bool ForceAIControl;

		/// <summary>
		/// The empire index of the contender
		/// </summary>
		public int EmpireIndex;

		/// <summary>
		/// The list of the army on this battle
		/// </summary>
		public List<PresentationArmy> Armies;

		/// <summary>
		/// the list of the units on this battle
		/// </summary>
		public List<PresentationBattleUnit> Units;

		/// <summary>
		/// The participants for that contender that contributed for the CombatStrength
		/// </summary>
		public List<PresentationParticipant> Participants;

		/// <summary>
		/// The role for this contender,
		/// </summary>
		public BattleGroupRoleType Role;

		/// <summary>
		/// Used to display the spoils in the BattleReport UI
		/// </summary>
		public BattleSpoils BattleSpoils;

		/// <summary>
		/// Get the main participant to that battle.
		/// </summary>
		public PresentationParticipant GetMainParticipant()
		{
			// Null entries are skipped, and the first participant with the Main role wins; with
			// none the result is null.
			int participantCount = Participants?.Count ?? 0;
			for (int i = 0; i < participantCount; i++)
			{
				PresentationParticipant participant = this.Participants[i];
				if (participant != null)
				{
					if (participant.ParticipantInfo.ParticipantRole == ParticipantRole.Main)
					{
						return participant;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Get the combat strength, taking initial value from participants
		/// </summary>
		public FixedPoint GetCombatStrengthFromParticipants()
		{
			// Only Main and Supporting participants add to the strength; other roles contribute
			// nothing.
			FixedPoint combatStrength = FixedPoint.Zero;
			int participantCount = Participants?.Count ?? 0;
			for (int i = 0; i < participantCount; i++)
			{
				// Like GetMainParticipant, this loop skips null participants.
				if (Participants[i] != null && (Participants[i].ParticipantInfo.ParticipantRole == ParticipantRole.Main || Participants[i].ParticipantInfo.ParticipantRole == ParticipantRole.Supporting))
				{
					combatStrength += Participants[i].ParticipantInfo.CombatStrength;
				}
			}

			return combatStrength;
		}

		/// <summary>
		/// Get the combat strength, taking the sum of all units combat strength
		/// </summary>
		public FixedPoint GetCombatStrengthFromUnits()
		{
			FixedPoint combatStrength = FixedPoint.Zero;
			int unitCount = Units?.Count ?? 0;
			for (int i = 0; i < unitCount; i++)
			{
				// Dead units are left out, so the total falls as units die.
				if (Units[i].BattleUnitInfo.IsDead == false)
				{
					combatStrength += Units[i].BattleUnitInfo.CombatStrength;
				}
			}

			return combatStrength;
		}

		/// <summary>
		/// Gets the participant info of a participant of the given type
		/// </summary>
		public bool TryGetParticipantType(ParticipantType participantType, out ParticipantInfo participantInfo)
		{
			int participantCount = Participants?.Count ?? 0;
			for (int i = 0; i < participantCount; i++)
			{
				PresentationParticipant participant = this.Participants[i];
				// Null entries are skipped here; the first participant of the type wins.
				if (participant != null && participant.ParticipantInfo.ParticipantType == participantType)
				{
					participantInfo = participant.ParticipantInfo;
					return true;
				}
			}

			participantInfo = default(ParticipantInfo);
			return false;
		}

		/// <summary>
		/// Does this contender contain the given battle unit
		/// </summary>
		public bool ContainsBattleUnit(SimulationEntityGUID battleUnitGuid)
		{
			int unitCount = Units?.Count ?? 0;
			for (int i = 0; i < unitCount; i++)
			{
				if (Units[i].BattleUnitInfo.BattleUnitGuid == battleUnitGuid)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the number of battle units that are deployed and idle
		/// </summary>
		public int GetNumberOfIdleUnits()
		{
			int nbUnits = 0;
			int unitCount = Units?.Count ?? 0;

			for (int i = 0; i < unitCount; i++)
			{
				PresentationBattleUnit unit = Units[i];
				if (unit != null && unit.BattleUnitInfo.IsDeployedAndIdle)
				{
					++nbUnits;
				}
			}

			return nbUnits;
		}

		/// <summary>
		/// Gets the number of participants of the contender that are valid reinforcements
		/// </summary>
		public int GetNumberOfExternalOrReinforcementParticipantsWithUndeployedUnits(PresentationBattle presentationBattle)
		{
			// Counts participants, not units, despite the variable name.
			int nbUnits = 0;
			int participantCount = Participants?.Count ?? 0;
			for (int i = 0; i < participantCount; i++)
			{
				PresentationParticipant currentParticipant = this.Participants[i];
				if (currentParticipant == null)
				{
					continue;
				}

				if (currentParticipant.IsValidReinforcement(presentationBattle) == false)
				{
					continue;
				}

				++nbUnits;
			}
			return nbUnits;
		}

		public int GetNumberOfInBattleUnits()
		{
			int nbUnits = 0;
			
			int unitCount = Units?.Count ?? 0;
			// Before any battle units exist, the count falls back to the main participant's unit
			// total, giving 0 with no main participant.
			if (unitCount <= 0)
			{
				PresentationParticipant mainParticipant = GetMainParticipant();
				if (mainParticipant == null)
				{
					return 0;
				}
				nbUnits = mainParticipant.GetNumberOfUnits();
			}
			else
			{

				int participantCount = Participants?.Count ?? 0;
				for (int i = 0; i < participantCount; i++)
				{
					PresentationParticipant currentParticipant = Participants[i];
					if (currentParticipant == null)
					{
						continue;
					}

					// Once units exist, dead units still count, so the number does not fall as
					// units die.
					nbUnits += currentParticipant.GetNumberOfDeployedOrDeadUnits();
				}
			}
			return nbUnits;
		}
	}
}
