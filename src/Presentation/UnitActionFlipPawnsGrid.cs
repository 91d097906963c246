/*
 * Flips the pawn grid of the attacker, the defender or both by a rounded angle, then ends once
 * every flip reports completion. CreateUnitAction must run first to cache both presentation units.
 * StartUnitAction reads the angle, move behaviour and delay flag from
 * UnitActionFlipPawnsGridParameters, and ends at once if they are missing or of another type. Each
 * FlipPawnsGrid call gets OnFlipPawnsGridCompleted as its callback, which counts countToCompletion
 * down.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionFlipPawnsGrid : UnitAction
	{
		public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
		{
			base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
			PresentationBattleUnit attackerBattleUnit = fightSequence.AttackerBattleUnit;
			PresentationBattleUnit defenderBattleUnit = fightSequence.DefenderBattleUnit;
			this.attackerUnit = attackerBattleUnit.PresentationUnit;
			this.defenderUnit = defenderBattleUnit.PresentationUnit;
		}

		public override void StartUnitAction()
		{
			base.StartUnitAction();
			if (this.Parameters == null)
			{
				this.OnUnitActionEnd();
				return;
			}
			UnitActionFlipPawnsGridParameters unitActionFlipPawnsGridParameters = this.Parameters as UnitActionFlipPawnsGridParameters;
			if (unitActionFlipPawnsGridParameters == null)
			{
				this.OnUnitActionEnd();
				return;
			}
			int angleRounded = unitActionFlipPawnsGridParameters.AngleRounded;
			FormationMoveBehaviour moveBehaviour = unitActionFlipPawnsGridParameters.MoveBehaviour;
			bool useDelay = unitActionFlipPawnsGridParameters.UseDelay;
			// A single-side scope waits for exactly one completion.
			if (this.actionScope == ActionScope.Attacker)
			{
				this.countToCompletion = 1;
				this.attackerUnit.FlipPawnsGrid(angleRounded, moveBehaviour, false, useDelay, new UnitActionComplete(this.OnFlipPawnsGridCompleted), 5f);
				return;
			}
			if (this.actionScope == ActionScope.Defender)
			{
				this.countToCompletion = 1;
				this.defenderUnit.FlipPawnsGrid(angleRounded, moveBehaviour, false, useDelay, new UnitActionComplete(this.OnFlipPawnsGridCompleted), 5f);
				return;
			}
			// Any scope other than Attacker or Defender flips both units. The defender receives
			// the opposite angle; for example, 90 becomes 270.
			this.countToCompletion = 2;
			this.attackerUnit.FlipPawnsGrid(angleRounded, moveBehaviour, false, useDelay, new UnitActionComplete(this.OnFlipPawnsGridCompleted), 5f);
			this.defenderUnit.FlipPawnsGrid(angleRounded + 180, moveBehaviour, false, useDelay, new UnitActionComplete(this.OnFlipPawnsGridCompleted), 5f);
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
			}
		}

		/// <summary>
		/// The action ends after as many completions as flips were started: one for a single side,
		/// two for both.
		/// </summary>
		private void OnFlipPawnsGridCompleted(PresentationUnit unit)
		{
			this.countToCompletion--;
			if (this.countToCompletion == 0)
			{
				this.OnUnitActionEnd();
			}
		}

		private PresentationUnit attackerUnit;

		private PresentationUnit defenderUnit;

		private int countToCompletion;
	}
}
