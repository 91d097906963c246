/*
 * Wraps another camera sequence action and runs it only when a condition on the local empire
 * holds, such as its fame rank, leading era-star orientation, wonders, pollution, space race,
 * religion, or long wars and alliances. OnActionStart checks the condition against the
 * presentation snapshots and looks up the progress type for the wrapped action in
 * CameraSequenceExecuter.ProgressPerType. It then creates, initializes and starts that progress,
 * and asks the narrator for the configured sentence. Later update, end and stop calls are
 * forwarded to that wrapped instance, and do nothing when it was never created. Each check reads
 * the local empire index from the game snapshot and uses it to index other snapshot arrays.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Presentation
{
	public class CameraSequenceActionProgress_ActionWithPrerequisite : CameraSequenceActionProgress<CameraSequenceAction_ActionWithPrerequisite>
	{
		/// <summary>
		/// Compared against each national project's family to find the local empire's space race
		/// entry.
		/// </summary>
		private static readonly StaticString SpaceRaceFamilyName = new StaticString("NationalProjectFamily_SpaceRace");

		/// <summary>
		/// Progress object for the wrapped action, assigned only in OnActionStart once the
		/// prerequisite and the type lookup succeed; while it is null the update, end and stop
		/// overrides do nothing.
		/// </summary>
		private CameraSequenceActionProgress actionInProgress;

		/// <summary>
		/// Maps each prerequisite value to one check; None passes unconditionally and an unhandled
		/// value throws ArgumentOutOfRangeException. Fame ranks are zero-based here: rank 0 matches
		/// Rank_1, ranks 1 and 2 match Rank_2_3, and anything above 2 matches Rank_X_X_X_4.
		/// </summary>
		private bool CheckPrerequisite(CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites prerequisite)
		{
			return prerequisite switch
			{
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.None => true, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.Rank_1 => GetFameRanking() == 0, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.Rank_2_3 => GetFameRanking() == 1 || GetFameRanking() == 2, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.Rank_X_X_X_4 => GetFameRanking() > 2, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_None => GetMostEarnedEraStar() == GameplayOrientation.None, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Diplomacy => GetMostEarnedEraStar() == GameplayOrientation.Diplomacy, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Domination => GetMostEarnedEraStar() == GameplayOrientation.Domination, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Monument => GetMostEarnedEraStar() == GameplayOrientation.Monument, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Money => GetMostEarnedEraStar() == GameplayOrientation.Money, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Power => GetMostEarnedEraStar() == GameplayOrientation.Power, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Science => GetMostEarnedEraStar() == GameplayOrientation.Science, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.EraStar_Culture => GetMostEarnedEraStar() == GameplayOrientation.Culture, 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.HasBuiltWonder => HasArtificialWonder(), 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.HasAverageLowPolluion => HasLowPollution(), 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.IsLastPolluter => IsLastPolluter(), 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.HasFinishedSpaceRace => HasFinishedSpaceRace(), 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.ReligionLeader => IsReligiousLeader(), 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.HasGoneAtWarDuringLongTime => HadALongWar(), 
				CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites.HasAllieDuringLongTime => HadALongAlliance(), 
				_ => throw new ArgumentOutOfRangeException("prerequisite", prerequisite, null), 
			};
		}

		/// <summary>
		/// True when a longest alliance has been recorded (other empire index not negative) and its
		/// duration up to the current turn is at least 10; a negative index returns false.
		/// </summary>
		private bool HadALongAlliance()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref EmpireStatistics empireStatistics = ref Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[localEmpireIndex];
			if (empireStatistics.LongestAlliancePeriod.OtherEmpireIndex >= 0)
			{
				return empireStatistics.LongestAlliancePeriod.GetDuration(Snapshots.GameSnapshot.PresentationData.CurrentTurn) >= 10;
			}
			return false;
		}

		/// <summary>
		/// Same shape as HadALongAlliance, but reads the stored Duration of the longest war rather
		/// than computing it against the current turn.
		/// </summary>
		private bool HadALongWar()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref EmpireStatistics empireStatistics = ref Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[localEmpireIndex];
			if (empireStatistics.LongestWarPeriod.OtherEmpireIndex >= 0)
			{
				return empireStatistics.LongestWarPeriod.Duration >= 10;
			}
			return false;
		}

		private bool IsReligiousLeader()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref EmpireInfo localPresentationEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex];
			// A religion index of -1 means the local empire has no religion, so it cannot lead
			// one.
			if (localPresentationEmpireInfo.ReligionIndex == -1)
			{
				return false;
			}
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			ref var presentationReligionInfo = ref presentationData.ReligionInfo.Data[localPresentationEmpireInfo.ReligionIndex];
			return presentationReligionInfo.LeaderEmpireIndex == localEmpireIndex;
		}

		private bool HasFinishedSpaceRace()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int projectCount = presentationData.NationalProjectInfo.Length;
			for (int i = 0; i < projectCount; i++)
			{
				ref NationalProjectInfo presentationNationalProjectInfo = ref presentationData.NationalProjectInfo.Data[i];
				// Only allocated entries (non-negative pool index) owned by the local empire in
				// the space race family match, and the first match decides the result.
				if (presentationNationalProjectInfo.PoolAllocationIndex >= 0 && presentationNationalProjectInfo.EmpireIndex == localEmpireIndex && !(presentationNationalProjectInfo.NationalProjectFamily != CameraSequenceActionProgress_ActionWithPrerequisite.SpaceRaceFamilyName))
				{
					// The race counts as finished only at exactly 3 iterations; any other count
					// returns false without looking at later entries.
					return presentationNationalProjectInfo.IterationCount == 3;
				}
			}
			return false;
		}

		private bool HasLowPollution()
		{
			// Both pollution checks return false for an era index below 6 before reading any
			// pollution data.
			if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex < 6)
			{
				return false;
			}
			return Snapshots.PollutionSnapshot.PresentationData.AtmospherePollutionLevel == -1;
		}

		private bool IsLastPolluter()
		{
			if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex < 6)
			{
				return false;
			}
			PollutionSnapshot.Data presentationData = Snapshots.PollutionSnapshot.PresentationData;
			// A level of -1 is the state HasLowPollution accepts, and here it rules the empire
			// out.
			if (presentationData.AtmospherePollutionLevel == -1)
			{
				return false;
			}
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			FixedPoint localPollutionNet = FixedPoint.Zero;
			FixedPoint lowestPollutionNet = FixedPoint.MaxValue;
			// Only living participants are compared. lowestPollutionNet tracks the lowest net pollution seen so
			// far, and localPollutionNet holds the local value once reached. Iteration runs backwards, so
			// participants visited before the local one leave localPollutionNet at zero. Any comparison that puts
			// the local empire above another's net pollution, or above the minimum, returns false
			// at once.
			for (int participantIndex = presentationData.PollutionParticipants.Length - 1; participantIndex >= 0; participantIndex--)
			{
				int empireIndex = presentationData.PollutionParticipants[participantIndex].EmpireIndex;
				if (Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].IsAlive)
				{
					if (lowestPollutionNet > presentationData.PollutionParticipants[participantIndex].PollutionNet)
					{
						lowestPollutionNet = presentationData.PollutionParticipants[participantIndex].PollutionNet;
					}
					if (empireIndex == localEmpireIndex)
					{
						localPollutionNet = presentationData.PollutionParticipants[participantIndex].PollutionNet;
					}
					if (localPollutionNet > presentationData.PollutionParticipants[participantIndex].PollutionNet || localPollutionNet > lowestPollutionNet)
					{
						return false;
					}
				}
			}
			// Reached when no living participant triggered an early return, including when the
			// list is empty or no participant is alive.
			return true;
		}

		private bool HasArtificialWonder()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ArtificialWondersSnapshot.Data presentationData = Snapshots.ArtificialWondersSnapshot.PresentationData;
			for (int wonderCount = presentationData.ArtificialWonderInfo.Length, i = 0; i < wonderCount; i++)
			{
				ref ArtificialWonderInfo presentationArtificialWonderInfo = ref presentationData.ArtificialWonderInfo[i];
				// A wonder counts only if it is obtained and the local empire both claimed it and
				// currently holds it.
				if (presentationArtificialWonderInfo.Status == ArtificialWonderStatuses.Obtained && presentationArtificialWonderInfo.ClaimerEmpireIndex == localEmpireIndex && presentationArtificialWonderInfo.CurrentEmpireIndex == localEmpireIndex)
				{
					return true;
				}
			}
			return false;
		}

		private int GetFameRanking()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			return Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex].CurrentFameRank;
		}

		/// <summary>
		/// Returns an orientation only when its era-star count is more than 2 above every other
		/// count among the first seven entries, else None. Example: counts 0,5,1,0… give index 1,
		/// because 5 beats 0 by 5 and 1 by 4; counts 0,5,4… give None, because 5 − 4 = 2 is not
		/// more than 2. A tie or all zeros also gives None.
		/// </summary>
		private GameplayOrientation GetMostEarnedEraStar()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref EmpireStatistics empireStatistics = ref Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[localEmpireIndex];
			int bestStarCount = 0;
			GameplayOrientation result = GameplayOrientation.None;
			for (int i = 0; i < 7; i++)
			{
				int starCount = empireStatistics.EraStarEarnedByGameplayOrientation[i];
				if (starCount >= bestStarCount)
				{
					// A new maximum keeps its orientation only if it beats the previous best by
					// more than 2; a smaller lead or a tie clears the result to None.
					if (starCount - bestStarCount > 2)
					{
						result = (GameplayOrientation)i;
					}
					else
					{
						result = GameplayOrientation.None;
					}
					bestStarCount = starCount;
				}
				else if (bestStarCount - starCount <= 2)
				{
					result = GameplayOrientation.None;
				}
			}
			return result;
		}

		protected override void OnActionStart()
		{
			// With no wrapped action or an unmet prerequisite, progress is set to 0 and nothing is
			// created, so the wrapped step is skipped.
			if (action.Action == null)
			{
				base.Progress = 0f;
				return;
			}
			if (!CheckPrerequisite(action.ActionPrerequisite))
			{
				base.Progress = 0f;
				return;
			}
			// A missing progress mapping is logged, then progress is set to 0 and the wrapped
			// action is skipped so the sequence can continue.
			if (!CameraSequenceExecuter.ProgressPerType.TryGetValue(action.Action.GetType(), out var value))
			{
				Diagnostics.LogError($"[CameraSequenceActionProgress_ActionsWithPrerequisite] CameraSequenceActionProgress of type {action.Action.GetType()} has not been defined. Please provide one in CameraSequenceExecuter constructor.");
				base.Progress = 0f;
				return;
			}
			// Instantiates the progress type registered for the wrapped action's runtime type;
			// InitAction passes it the action and info index before StartAction runs.
			actionInProgress = Activator.CreateInstance(value) as CameraSequenceActionProgress;
			actionInProgress.InitAction(action.Action, infoIndex);
			actionInProgress.StartAction();
			// Narration is requested only on this success path, after the wrapped action has
			// started.
			Presentation.PresentationNarratorController.TryReadSimpleNarratorSentence(new StaticString(action.NarratorEntryName));
		}

		protected override void OnActionUpdate()
		{
			if (!(actionInProgress == null))
			{
				actionInProgress.UpdateAction();
			}
		}

		/// <summary>
		/// Ending and stopping both forward to the wrapped action's StopAction.
		/// </summary>
		protected override void OnActionEnd()
		{
			if (!(actionInProgress == null))
			{
				actionInProgress.StopAction();
			}
		}

		protected override void OnActionStop()
		{
			if (!(actionInProgress == null))
			{
				actionInProgress.StopAction();
			}
		}
	}
}
