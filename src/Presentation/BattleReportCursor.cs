/*
 * Drives the cursor that shows the report for one battle, identified by GUID. Activation resolves
 * the battle, subscribes to its executed actions, highlights its arena, picks a default contender
 * and starts the battle snapshots. Deactivation undoes each of these steps. While active, the
 * cursor updates hover feedback on arena units. Clicks are routed to unit, participant or other
 * battle cursors. Each executed action refreshes the highlighting and returns the cursor once the
 * battle can no longer be selected. The battle field, BattleGuid and the selected contender index
 * are shared across these paths.
 */
using System;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class BattleReportCursor : Cursor
	{
		public SimulationEntityGUID BattleGuid;

		protected PresentationBattle battle;

		public event Action<PresentationBattle> BattleReferenceChanged;

		public event Action<int> SelectedBattleContenderChanged;

		public event Action<PresentationBattle> SelectedBattleEnded;

		public IPresentationBattleEntityAttackable HoveredTarget { get; protected set; }

		public PresentationBattle Battle
		{
			get
			{
				return this.battle;
			}
		}

		public int SelectedContenderIndex
		{
			get
			{
				return this.selectedContenderIndex;
			}
			// Assignment only; the change event is raised by ChangeSelectedBattleContender, not by
			// this setter.
			protected set
			{
				if (this.selectedContenderIndex != value)
				{
					this.selectedContenderIndex = value;
				}
			}
		}

		public override void Activate(SimulationEntityGUID battleGuid)
		{
			// When the GUID does not resolve, SpecificActivate sends the cursor Back and leaves
			// battle null, so contender selection and the snapshot are skipped.
			this.SpecificActivate(battleGuid, true);
			if (this.battle == null)
			{
				return;
			}
			this.ChangeSelectedBattleContender(this.GetDefaultContenderEmpireIndex());
			Snapshots.BattleExternalSupportSnapshot.Start(battleGuid, true);
		}

		public override void Deactivate()
		{
			// Feedback is turned off before battle is cleared, because BattleArenaSelectedFeedback
			// does nothing once Battle is null.
			this.BattleArenaSelectedFeedback(false);
			Snapshots.BattleExternalSupportSnapshot.Stop();
			if (this.battle != null)
			{
				this.battle.ResetParticipantFeedbacks();
				this.battle.ActionExecuted -= this.PresentationActionExecuted;
				this.battle = null;
			}
			this.BattleGuid = SimulationEntityGUID.Zero;
			// Resetting to -1 lets the next activation's default contender count as a change and
			// raise SelectedBattleContenderChanged again.
			this.SelectedContenderIndex = -1;
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		public void ChangeBattleReport(SimulationEntityGUID newBattleGuid)
		{
			if (this.BattleGuid == newBattleGuid)
			{
				return;
			}
			// Deactivate sets BattleGuid to Zero, so the following Activate sees Zero as the
			// previous GUID and raises BattleReferenceChanged for any non-Zero new GUID.
			this.Deactivate();
			this.Activate(newBattleGuid);
		}

		public bool IsTileIndexWithinBattle(int tileIndex)
		{
			PresentationBattle presentationBattle = null;
			// Resolves the battle through the controller by GUID, not through the cached battle
			// field.
			return Presentation.PresentationBattleReportController.TryGetBattle(this.BattleGuid, out presentationBattle) && presentationBattle.Arena.Contains(new WorldPosition(tileIndex));
		}

		public void ChangeSelectedBattleContender(int empireIndex)
		{
			// An empire that is not a contender gives a negative index and leaves the selection as
			// it is. Reselecting the current contender raises no event.
			int contenderIndex = this.Battle.GetContenderIndex(empireIndex);
			if (contenderIndex < 0)
			{
				return;
			}
			if (contenderIndex == this.SelectedContenderIndex)
			{
				return;
			}
			this.SelectedContenderIndex = contenderIndex;
			Action<int> selectedBattleContenderChanged = this.SelectedBattleContenderChanged;
			if (selectedBattleContenderChanged == null)
			{
				return;
			}
			selectedBattleContenderChanged(this.SelectedContenderIndex);
		}

		public override void OnDraw()
		{
			base.OnDraw();
			PresentationBattle presentationBattle;
			if (!Presentation.PresentationBattleReportController.TryGetBattle(this.BattleGuid, out presentationBattle))
			{
				return;
			}
			// Debug GUI: a header with the GUID and state, then each report action tree, with
			// every nesting level indented two more spaces.
			GUILayout.Label(string.Concat(new string[]
			{
				"Battle ",
				presentationBattle.BattleGuid.ToString(),
				" (",
				presentationBattle.CurrentBattleState.ToString(),
				")"
			}), "PopupWindow.MonospacedLabel", Array.Empty<GUILayoutOption>());
			BattleReport battleReport;
			if (!Snapshots.BattleReportSnapshot.PresentationData.TryGetBattleReport(this.BattleGuid, out battleReport))
			{
				return;
			}
			for (int i = 0; i < battleReport.BattleActionCount; i++)
			{
				BattleReportAction battleReportAction = battleReport.BattleActions[i];
				this.DrawAction(battleReportAction, "  ");
			}
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			// The previous target is kept so the new one is lit first and the old one is unlit
			// only when it differs. The target is recomputed only while a battle is bound.
			IPresentationBattleEntityAttackable hoveredTarget = this.HoveredTarget;
			if (this.battle != null)
			{
				this.HoveredTarget = this.GetHoveredTarget(newPosition);
			}
			if (this.HoveredTarget != null)
			{
				this.HoveredTarget.DisplayHoveredFeedback(true);
			}
			if (hoveredTarget != null && hoveredTarget != this.HoveredTarget)
			{
				hoveredTarget.DisplayHoveredFeedback(false);
			}
			base.OnPositionChanged(newPosition, oldPosition);
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				// Routing depends on what lies under the highlighted tile. A unit, taken from the
				// entity under the cursor or else from the arena tile, opens the unit cursor only
				// while it is hovered, and otherwise the click falls through to the base. A
				// participant opens the participant cursor, and anything else reselects that
				// battle. With no selectable battle, the default cursor is restored and the click
				// still reaches the base.
				PresentationBattle battleAt = Presentation.PresentationBattleReportController.GetBattleAt(Presentation.PresentationCursorController.CurrentHighlightedPosition);
				if (battleAt != null && battleAt.IsBattleStateValidForSelection)
				{
					PresentationEntity validEntityUnderCursor = Presentation.PresentationCursorController.GetValidEntityUnderCursor();
					PresentationBattleUnit presentationBattleUnit = validEntityUnderCursor as PresentationBattleUnit;
					PresentationParticipant presentationParticipant = validEntityUnderCursor as PresentationParticipant;
					if (presentationBattleUnit == null)
					{
						battleAt.Arena.TryGetUnitAt(Presentation.PresentationCursorController.CurrentHighlightedPosition, out presentationBattleUnit);
					}
					if (presentationBattleUnit != null)
					{
						if (Presentation.PresentationCursorController.HoveredPresentationEntites.Contains(presentationBattleUnit))
						{
							Presentation.PresentationCursorController.ChangeToBattleReportUnitCursor(presentationBattleUnit);
							return;
						}
					}
					else
					{
						if (presentationParticipant != null)
						{
							Presentation.PresentationCursorController.ChangeToBattleReportParticipantCursor(presentationParticipant);
							return;
						}
						Presentation.PresentationCursorController.ChangeToBattleReportCursor(battleAt.BattleGuid);
						return;
					}
				}
				else
				{
					Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
				}
			}
			base.OnClick(mouseButton);
		}

		public void DisplayDeploymentArea(PresentationArmy selectedArmy)
		{
			if (this.Battle == null)
			{
				return;
			}
			// A null army hides the deployment area. Otherwise the area is shown for the role that
			// the army's empire holds in this battle.
			if (selectedArmy == null)
			{
				this.battle.DisplayDeploymentArea(false, BattleGroupRoleType.Invalid);
				return;
			}
			BattleGroupRoleType roleFor = this.battle.GetRoleFor(selectedArmy.EmpireIndex);
			this.Battle.DisplayDeploymentArea(true, roleFor);
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.BattleReport, this.BattleGuid);
		}

		protected virtual IPresentationBattleEntityAttackable GetHoveredTarget(WorldPosition newPosition)
		{
			// A tile that is not visible gives no hovered target; arena units are looked up only on
			// visible tiles.
			if (!Presentation.PresentationVisibilityController.IsTileVisible(newPosition))
			{
				return null;
			}
			PresentationBattleUnit result;
			if (this.battle.Arena.TryGetUnitAt(newPosition, out result))
			{
				return result;
			}
			return null;
		}

		protected void SpecificActivate(SimulationEntityGUID battleGuid, bool raiseChangeReferenceEvent)
		{
			// The old GUID is captured before it is overwritten, so the reference event fires only
			// on a real change.
			SimulationEntityGUID previousBattleGuid = this.BattleGuid;
			this.BattleGuid = battleGuid;
			this.battle = Presentation.PresentationBattleReportController.GetBattle(this.BattleGuid);
			if (this.battle == null)
			{
				// An unresolved GUID logs an error, falls back through Back to the default cursor
				// and skips the event subscription.
				Diagnostics.LogError("Invalid battle guid");
				this.Back();
				return;
			}
			this.battle.ActionExecuted += this.PresentationActionExecuted;
			this.BattleArenaSelectedFeedback(true);
			this.battle.RefreshParticipantFeedbacks();
			if (raiseChangeReferenceEvent && previousBattleGuid != this.BattleGuid)
			{
				this.OnBattleReferenceChanged();
			}
			this.ActivateTutorialDomain();
		}

		protected int GetDefaultContenderEmpireIndex()
		{
			// Prefers the local empire when it fights in this battle. Otherwise the attacker's
			// leader is used, so an empire watching a battle it is not in sees the attacker side.
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (this.Battle.GetContenderIndex(empireIndex) >= 0)
			{
				return empireIndex;
			}
			return this.Battle.Attacker.LeaderEmpireIndex;
		}

		protected void OnBattleReferenceChanged()
		{
			Action<PresentationBattle> battleReferenceChanged = this.BattleReferenceChanged;
			if (battleReferenceChanged != null)
			{
				battleReferenceChanged(this.Battle);
			}
			// Reinforcement and contender snapshots follow the bound battle: they start for a
			// valid one and stop otherwise.
			if (this.Battle != null && this.BattleGuid.IsValid)
			{
				Snapshots.BattleReinforcementSnapshot.Start(this.BattleGuid);
				Snapshots.BattleContenderSnapshot.Start(this.BattleGuid);
				return;
			}
			Snapshots.BattleReinforcementSnapshot.Stop();
			Snapshots.BattleContenderSnapshot.Stop();
		}

		protected virtual void PresentationActionExecuted(PresentationBattle presentationBattle)
		{
			// The arena stays highlighted until the battle is Finished. Once the battle is no
			// longer selectable, the cursor goes Back. SelectedBattleEnded is raised first, but
			// only for Finished or later states.
			this.BattleArenaSelectedFeedback((presentationBattle.CurrentBattleState != PresentationBattleStatus.Finished));
			presentationBattle.RefreshParticipantFeedbacks();
			if (!presentationBattle.IsBattleStateValidForSelection)
			{
				if (presentationBattle.CurrentBattleState >= PresentationBattleStatus.Finished)
				{
					Action<PresentationBattle> selectedBattleEnded = this.SelectedBattleEnded;
					if (selectedBattleEnded != null)
					{
						selectedBattleEnded(presentationBattle);
					}
				}
				this.Back();
			}
		}

		protected void BattleArenaSelectedFeedback(bool selected)
		{
			if (Presentation.PresentationTerrainController == null || this.Battle == null)
			{
				return;
			}
			// The role used for arena highlighting comes from the unit of a BattleUnitCursor, else
			// from the participant of a BattleReportParticipantCursor, else from the local
			// empire's role in the battle.
			BattleUnitCursor battleUnitCursor = this as BattleUnitCursor;
			PresentationBattleUnit presentationBattleUnit = (battleUnitCursor != null) ? battleUnitCursor.BattleUnit : null;
			BattleReportParticipantCursor battleReportParticipantCursor = this as BattleReportParticipantCursor;
			PresentationParticipant participant = (battleReportParticipantCursor != null) ? battleReportParticipantCursor.BattleParticipant : null;
			BattleGroupRoleType arenaRoleType = BattleGroupRoleType.Invalid;
			if (presentationBattleUnit != null)
			{
				arenaRoleType = presentationBattleUnit.BattleGroupRole;
			}
			else if (participant != null)
			{
				arenaRoleType = participant.BattleGroupRole;
			}
			else
			{
				arenaRoleType = this.Battle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			}
			this.Battle.DisplayArenaAsSelected(selected, selected, arenaRoleType);
		}

		private void DrawAction(BattleReportAction action, string space)
		{
			// Recursive; each child level adds two spaces to the indent.
			GUILayout.Label(space + "Battle action " + action.Type.ToString() + " (" + action.EmpireIndex.ToString() + ")", "PopupWindow.MonospacedLabel", Array.Empty<GUILayoutOption>());
			space += "  ";
			for (int i = 0; i < action.ChildrenCount; i++)
			{
				this.DrawAction(action.Children[i], space);
			}
		}

		/// <summary>
		/// -1 means no contender is selected.
		/// </summary>
		private int selectedContenderIndex = -1;
	}
}
