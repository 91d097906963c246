/*
 * Describes one shot of a ranged fight: the shooter, what it aims at (a pawn list, a whole unit or
 * a district position) and outcome flags. Sequences form a singly linked chain through
 * NextSequence, built by the constructor that takes fromSequence and walked recursively to count
 * links or find the last one. The first projectile's duration and destination are recorded once.
 */
using System;

namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using UnityEngine;

	public class PawnRangedFightSequence
	{
		public PresentationPawn Shooter;
		public PresentationPawn[] Targets;
		public PresentationUnit TargetUnit;
		public WorldPosition TargetDistrictPosition = WorldPosition.Invalid;
		public bool Dies;
		public bool Delay;
		public bool Miss;
		public float ProjectileSpread;

		public PawnRangedFightSequence NextSequence;

		public PawnRangedFightSequence(PresentationPawn shooter, PresentationPawn[] targets, bool dies, bool delay, bool miss, float projectileSpread)
		{
			InitializeCommon(shooter, dies, delay, miss, projectileSpread);
			this.Targets = targets;
		}

		public PawnRangedFightSequence(PresentationPawn shooter, PresentationPawn target, bool dies, bool delay, bool miss, float projectileSpread) :
			this(shooter, new PresentationPawn[1] { target }, dies, delay, miss, projectileSpread)
		{		}

		public PawnRangedFightSequence(PresentationPawn shooter, PresentationPawn[] targets, bool dies, PawnRangedFightSequence fromSequence)
		{
			InitializeCommon(shooter, dies, false, false, 0);
			this.Targets = targets;
			// Links this sequence after fromSequence, replacing any link it already had;
			// fromSequence must not be null.
			fromSequence.NextSequence = this;
		}

		public PawnRangedFightSequence(PresentationPawn shooter, PresentationUnit targetUnit, bool dies, bool delay)
		{
			InitializeCommon(shooter, dies, delay, false, 0);
			this.TargetUnit = targetUnit;
		}

		public PawnRangedFightSequence(PresentationPawn pawn, WorldPosition districtPosition, bool delay, bool miss, float projectileSpread)
		{
			InitializeCommon(pawn, false, delay, miss, projectileSpread);
			this.TargetDistrictPosition = districtPosition;
		}

		public void CallOnTargets(Action<PresentationPawn, PresentationPawn, int> action, int index)
		{
			// Targets takes precedence over TargetUnit, and with neither set nothing is called.
			// Each explicit target gets the same index, while unit pawns get consecutive ones:
			// index 2 with three pawns gives 2, 3, 4.
			if (Targets != null)
			{
				int count = Targets.Length;
				for (int i = 0; i < count; ++i)
				{
					action.Invoke(Shooter, Targets[i], index);
				}
			}
			else if (TargetUnit != null)
			{
				int count = TargetUnit.Pawns.Count;
				for (int i = 0; i < count; ++i)
				{
					action.Invoke(Shooter, TargetUnit.Pawns[i], i + index);
				}
			}
		}

		public PawnRangedFightSequence GetFinalSequence()
		{
			// Follows NextSequence to the last link; a lone sequence returns itself.
			return NextSequence == null ? this : NextSequence.GetFinalSequence();
		}

		public int GetSequenceCount()
		{
			// Counts this link plus all after it, so A->B->C gives 3.
			return NextSequence == null ? 1 : 1 + NextSequence.GetSequenceCount();
		}

		private void InitializeCommon(PresentationPawn shooter, bool dies, bool delay, bool miss, float projectileSpread)
		{
			this.Shooter = shooter;
			this.Dies = dies;
			this.Delay = delay;
			this.Miss = miss;
			this.ProjectileSpread = projectileSpread;
		}

		public float FirstProjectileDuration = 0f;
		public Vector3 FirstProjectileDestination = Vector3.zero;

		public void OnProjectileSent(float duration, Vector3 destination)
		{
			// Only the first send is kept; a send with zero duration and zero destination leaves
			// both at their defaults, so the next send is still recorded.
			if (FirstProjectileDuration != 0 || FirstProjectileDestination != Vector3.zero) return;

			this.FirstProjectileDuration = duration;
			this.FirstProjectileDestination = destination;
		}
	}
}
