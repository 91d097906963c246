/*
 * Builds, for each major empire, a bit set of diplomatic propositions waiting on the local
 * empire's signature, and on activation turns the diplomatic cursor to the next empire with any
 * pending bit, cycling round. RefreshData rebuilds the sets on each diplomatic-snapshot change.
 * GetPendingPropositions exposes one empire's set, and the three static masks group the bits so
 * callers can test them with a bitwise AND.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryDiplomaticPropositionPending : Mandatory
	{
		/// <summary>
		/// Bits combine, so one empire can have EndWarTreaty | Agreement (2 | 8 = 10) pending at
		/// once.
		/// </summary>
		[Flags]
		public enum Type
		{
			None,
			EndCrisisTreaty	= 1 << 0,
			EndWarTreaty	= 1 << 1,
			OtherTreaties	= 1 << 2,
			Agreement		= 1 << 3,
			Surrender		= 1 << 4,
		}

		public static readonly Type RelationsPropositions = Type.OtherTreaties;
		public static readonly Type TreatiesPropositions = Type.Agreement;
		/// <summary>
		/// Covers three bits: 1 | 2 | 16 = 19.
		/// </summary>
		public static readonly Type CrisisPropositions = Type.EndCrisisTreaty | Type.EndWarTreaty | Type.Surrender;

		/// <summary>
		/// Set to -1 so the first Activate starts at empire 0.
		/// </summary>
		private int lastFocusedEmpireIndex = -1;
		private Type[] allPendingPropositionsPerEmpireIndex;

		public override int Priority => 30;
		
		public Type GetPendingPropositions(int otherEmpireIndex)
		{
			return allPendingPropositionsPerEmpireIndex[otherEmpireIndex];
		}

		public override void Activate()
		{
			int majorEmpireCount = allPendingPropositionsPerEmpireIndex?.Length ?? 0;

			for (int i = 0; i < majorEmpireCount; i++)
			{
				// Same wrap as a modulo cycle: with 3 empires and last focus 2, the candidates are
				// 0, 1, 2.
				int empireIndex = (i + lastFocusedEmpireIndex + 1) % majorEmpireCount;

				if (allPendingPropositionsPerEmpireIndex[empireIndex] != Type.None)
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(empireIndex);
					lastFocusedEmpireIndex = empireIndex;
					return;
				}
			}

			// Reached with nothing pending, so the sets are rebuilt instead.
			Refresh();
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.DiplomaticSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.DiplomaticSnapshot.PresentationDataChanged -= Refresh;
		}

		protected override bool RefreshData()
		{
			int majorEmpireCount = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			// Resize then Clear leaves every slot at None, including the local empire's slot,
			// which the loop skips.
			System.Array.Resize(ref allPendingPropositionsPerEmpireIndex, majorEmpireCount);
			System.Array.Clear(allPendingPropositionsPerEmpireIndex, 0, majorEmpireCount);

			bool anyPropositionPending = false;
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			for (int i = 0; i < majorEmpireCount; i++)
			{
				if (localEmpireIndex != i)
				{
					ref DiplomaticRelationSummaryInfo relationSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[i];

					bool hasTreatyPropositionPending = IsPending(ref relationSummary.TreatyInfo.PropositionInfo, localEmpireIndex);
					bool hasAgreementPropositionPending = IsPending(ref relationSummary.UpgradeAgreementProposition.PropositionInfo, localEmpireIndex);
					bool isEndOfCrisisTreaty = relationSummary.TreatyInfo.TreatyType == TreatyType.EndCrisisTreaty;
					bool isPeaceTreaty = relationSummary.TreatyInfo.TreatyType == TreatyType.PeaceTreaty;
					
					Type pending = Type.None;

					// A pending treaty that is neither end-of-crisis nor peace becomes
					// OtherTreaties; each of those two named types sets its own bit instead.
					if (hasTreatyPropositionPending)
					{
						if (!isEndOfCrisisTreaty && !isPeaceTreaty)
						{
							pending |= Type.OtherTreaties;
						}
						else
						{
							if (isEndOfCrisisTreaty)
							{
								pending |= Type.EndCrisisTreaty;
							}

							if (isPeaceTreaty)
							{
								pending |= Type.EndWarTreaty;
							}
						}						
					}

					if (hasAgreementPropositionPending)
					{
						pending |= Type.Agreement;
					}

					// Surrender is set when either the other side's surrender proposal or a forced
					// surrender is pending, independent of the treaty and agreement checks.
					if (relationSummary.IsOtherSurrenderPropositionPending || relationSummary.IsForcedSurrenderPending)
					{
						pending |= Type.Surrender;
					}

					allPendingPropositionsPerEmpireIndex[i] = pending;

					anyPropositionPending |= (pending != Type.None);
				}
			}

			if (!anyPropositionPending)
			{
				lastFocusedEmpireIndex = -1;
			}

			return anyPropositionPending;
		}

		/// <summary>
		/// Pending means the status is ProposedByOtherEmpire or CounterProposedByOtherEmpire and
		/// the local empire is the one who must sign. Any other status is not counted.
		/// </summary>
		private static bool IsPending(ref DiplomaticPropositionInfo propositionInfo, int localEmpireIndex)
		{
			TreatyStatus status = propositionInfo.Status;

			return (
				(status == TreatyStatus.ProposedByOtherEmpire
				|| status == TreatyStatus.CounterProposedByOtherEmpire)
				&& propositionInfo.EmpireIndexWhoNeedToSign == localEmpireIndex
			);
		}
	}
}
