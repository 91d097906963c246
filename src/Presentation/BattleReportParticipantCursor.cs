/*
 * Battle-report cursor focused on one participant of a battle. ChangeSelectedParticipant is the
 * entry point: it skips the participant already shown, otherwise deactivates, activates for the
 * new participant and raises SelectedParticipantChanged. Deactivate clears both the participant
 * and its GUID, and OnDraw prints them as labels.
 */
using System;

using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Camera;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Services;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class BattleReportParticipantCursor : BattleReportCursor
	{
		public SimulationEntityGUID ParticipantGuid;

		private PresentationParticipant battleParticipant;

		/// <summary>
		/// Never changed in the code shown, so it stays Right and OnClick forwards every non-right
		/// button to the base cursor.
		/// </summary>
		private MouseButton validationMouseButton = MouseButton.Right;

		public PresentationParticipant BattleParticipant
		{
			get
			{
				return this.battleParticipant;
			}
		}

		public event Action<SimulationEntityGUID, SimulationEntityGUID> SelectedParticipantChanged;

		public override void Activate(SimulationEntityGUID battleGuid)
		{
			throw new InvalidOperationException("Use Cyrotor.Mercury.Presentation.PresentationCursorController.ChangeToBattleReportParticipantCursor() instead.");
		}

		public override void Deactivate()
		{
			if (this.battleParticipant != null)
			{
				this.battleParticipant = null;
			}
			this.ParticipantGuid = SimulationEntityGUID.Zero;
			base.Deactivate();
		}

		public override void OnDraw()
		{
			base.OnDraw();
			string labelPrefix = "ParticipantGuid: ";
			SimulationEntityGUID simulationEntityGUID = this.ParticipantGuid;
			GUILayout.Label(labelPrefix + simulationEntityGUID.ToString(), Array.Empty<GUILayoutOption>());
			if (this.battleParticipant != null)
			{
				GUILayout.Label("ParticipantInfo: Role: " + this.battleParticipant.ParticipantInfo.ParticipantRole.ToString() + "\nType: " + this.battleParticipant.ParticipantInfo.ParticipantType.ToString(), Array.Empty<GUILayoutOption>());
			}
		}

		public override void Back()
		{
			if (!this.battle.IsBattleStateValidForSelection)
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToBattleReportCursor(this.BattleGuid);
			}
		}

		public override void OnClick(MouseButton mouseButton)
		{
			// Right clicks are ignored here rather than going back.
			if (mouseButton == MouseButton.Right)
			{
				return;
			}
			if (this.validationMouseButton != MouseButton.Left)
			{
				base.OnClick(mouseButton);
			}
		}

		internal void ChangeSelectedParticipant(PresentationParticipant presentationParticipant)
		{
			// Skips the work and the event only when both the battle and the participant are
			// unchanged.
			if (this.BattleGuid == presentationParticipant.BattleGuid && this.ParticipantGuid == presentationParticipant.SimulationEntityGuid)
			{
				return;
			}
			this.Deactivate();
			this.Activate(presentationParticipant);
			if (this.SelectedParticipantChanged != null)
			{
				this.SelectedParticipantChanged(this.BattleGuid, this.ParticipantGuid);
			}
		}

		protected void Activate(PresentationParticipant presentationParticipant)
		{
			this.ParticipantGuid = presentationParticipant.SimulationEntityGuid;
			// Compared before SpecificActivate runs, so it reflects the battle shown before this
			// call and decides whether OnBattleReferenceChanged fires.
			bool battleChanged = this.BattleGuid != presentationParticipant.PresentationBattle.BattleGuid;
			this.SpecificActivate(presentationParticipant.PresentationBattle.BattleGuid, false);
			this.battleParticipant = presentationParticipant;
			// Switched off and then on again so the arena feedback is rebuilt for the new
			// participant.
			this.BattleArenaSelectedFeedback(false);
			this.BattleArenaSelectedFeedback(true);
			this.ChangeSelectedBattleContender(this.battleParticipant.EmpireIndex);
			if (battleChanged)
			{
				this.OnBattleReferenceChanged();
			}
		}
	}
}
