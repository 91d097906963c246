namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using Cyrotor.Mercury.Simulation;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	using UnityEngine.UI;

	// A presentation choreography holds a sequence of move/attack actions that will make several pawns to move/attack.
	// One single pawn move/attack action will produce a UniPawnAction (Choreography/UnityPawnAction)
	// One single unit move/attack action will produce a UnitAction (Choreography/UnitAction) and an array of UniPawnAction
	// One single capturing turn/attack action will produce a UnitAction (Choreography/UnitAction) and an array of UniPawnAction
	public class PresentationChoreographyActionContainer
	{
		/// <summary>
		/// Runs the list of unit actions in order. A blocking action holds back the ones after it,
		/// and the completion callback fires once every action has ended.
		/// </summary>
		private SimulationEntityGUID battleGUID;

		// The current fightSequence that is played by the container
		private FightSequence fightSequence;

		private float creationTime;
		private float startTime;
		private float lifetime;
		private bool running = false;
		private System.Action<FightSequence> uponCompletion;

		private List<UnitAction> choreographyActions = new List<UnitAction>();

		// Debug purpose only
		public void OnDraw(bool displayEnded)
		{ 
			// Release sets the list to null, so debug drawing and dumping must cope with a
			// released container.
			int count = choreographyActions?.Count ?? 0;
			for (int i = 0; i < count; ++i)
			{
				UnitAction choreographyAction = choreographyActions[i];
				if (choreographyAction != null)
				{
					choreographyAction.OnDraw(displayEnded, string.Format("  Action[{0}] ", i));
				}
				else
				{
					GUILayout.Label(string.Format("  Action[{0}] is invalid!", i), "PopupWindow.MonospacedLabel");
				}
			}
		}

		public string Dump(bool full)
		{
			System.Text.StringBuilder sb = new StringBuilder();

			int count = choreographyActions?.Count ?? 0;
			for (int i = 0; i < count; ++i)
			{
				UnitAction choreographyAction = choreographyActions[i];
				if (choreographyAction != null)
				{
					if (full || choreographyAction.ActionStatus == ActionStatus.Running)
						sb.AppendFormat("  Action[{0}] {1}\n", i, choreographyAction.Dump(full));
				}
			}
			return sb.ToString();
		}

		public SimulationEntityGUID BattleGUID { get { return battleGUID; } }
		/// <summary>
		/// A missing attacker unit gives a GUID of 0.
		/// </summary>
		public SimulationEntityGUID AttackerGUID { get { return (SimulationEntityGUID)(fightSequence.AttackerBattleUnit?.SimulationEntityGuid ?? 0); } }
		public bool IsRunning { get { return running; } }
		public List<UnitAction> ChoreographyActions { get { return choreographyActions; } }
		public int ChoreographyActionCount { get { return choreographyActions?.Count ?? 0; } }

		public float ChoreographyCreationTime { get { return creationTime; } }
		public float ChoreographyStartTime { get { return startTime; } }
		public float ChoreographyLifetime { get { return lifetime; } }

		/// <summary>
		/// Adding after Release is silently ignored.
		/// </summary>
		public void AddAction(UnitAction choreographyUnitAction)
		{
			if (choreographyActions == null)
			{
				return;
			}

			// Reset the creation time when the first UnitAction is added to the Choreography
			if (choreographyActions.Count == 0)
			{
				creationTime = Time.realtimeSinceStartup;
			}

			choreographyActions.Add(choreographyUnitAction);
		}

		/// <summary>
		/// A null entry is logged but does not count as unended, so it cannot stop the container
		/// from completing.
		/// </summary>
		public void UpdateActions()
		{
			if (!running)
			{
				return;
			}

			bool allEnded = true;

			// The choreography lifetime uses unscaled frame time, while actions scale theirs by
			// the choreography time scale.
			lifetime += Time.deltaTime;

			int count = choreographyActions.Count;
			bool isAnyPawnActionBlocking = false;
			for (int i = 0; i < count; ++i)
			{
				UnitAction choreographyAction = choreographyActions[i];
				if (choreographyAction == null)
				{
					Diagnostics.LogError("[PresentationChoreography] Invalid choreographyAction!", i);
					continue;
				}

				// This choreographyAction is ended, no need to test it
				if (choreographyAction.ActionStatus == ActionStatus.Ended)
				{
					continue;
				}
				// This choreographyAction is running, we need to update the status
				else if (choreographyAction.ActionStatus == ActionStatus.Running)
				{
					choreographyAction.UpdateUnitAction();

					if (choreographyAction.ActionStatus == ActionStatus.Ended)
					{
						// Start the next action
						if (i + 1 < choreographyActions.Count)
						{
							// Starting the next action right away avoids waiting a frame between
							// actions that run one after another.
							StartChoreographyAtIndex(i + 1);
						}
						continue;
					}
					else
					{
						// Only the most recent running action decides blocking for the created
						// actions after it.
						isAnyPawnActionBlocking = choreographyAction.IsAnyPawnActionBlocking();
					}
				}
				// This choreographyAction is created, start it if the preceeding ones are not blocking
				else if(choreographyAction.ActionStatus == ActionStatus.Created)
				{
					if (!isAnyPawnActionBlocking)
					{
						StartChoreographyAtIndex(i);
						// Setting the flag stops any further created action from being started on
						// this same frame.
						isAnyPawnActionBlocking = true; // Flag the next choreographyAction as blocking, only one action is too start per frame
					}
				}

				// This choreographyAction status is not ended yet
				allEnded = false;
			}

			// All actions are ended: update the Unit and end the choreography
			if (allEnded)
			{
				// Stop updating
				running = false;
				// Notify the battle than the fight is ended on the presentation side
				uponCompletion?.Invoke(fightSequence);
			}
		}

		/// <summary>
		/// The fight sequence is a struct and is copied here; later changes to the caller's copy
		/// are not seen.
		/// </summary>
		public void StartChoreography(ref FightSequence fightSequence, System.Action<FightSequence> uponCompletion = null)
		{
			if (choreographyActions == null)
			{
				Diagnostics.LogError("[PresentationChoreography] StartChoreography failed due to invalid actions!");
				return;
			}

			if (PresentationChoreographyAction.VerboseLog)
				Diagnostics.Log("[PresentationChoreography] StartChoreography of {0} actions begin at {1}.", choreographyActions.Count, Time.realtimeSinceStartup);

			battleGUID = fightSequence.Battle.BattleGuid;
			this.fightSequence = fightSequence;
			this.uponCompletion = uponCompletion;
			startTime = Time.realtimeSinceStartup;
			running = true;

			// Reset computation performance recording
			PresentationChoreographyAction.UnitActionMaxLifeTime = 0;
			PresentationChoreographyAction.PawnActionMaxLifeTime = 0;

			// An empty action list would throw here, because index 0 is read without a bounds
			// check.
			StartChoreographyAtIndex(0);
		}

		public void StopChoreography()
		{
			if (choreographyActions == null)
			{
				Diagnostics.LogError("[PresentationChoreography] StopChoreography failed due to invalid actions!");
				return;
			}

			if (PresentationChoreographyAction.VerboseLog)
				Diagnostics.Log("[PresentationChoreography] StopChoreography of {0} actions at {1}.", choreographyActions.Count, Time.realtimeSinceStartup);

			// Stopping only pauses updates; the completion callback is not invoked.
			running = false;
		}

		/// <summary>
		/// After release the container cannot be restarted, because the list is gone.
		/// </summary>
		public void Release()
		{
			if (choreographyActions != null)
			{
				int count = choreographyActions.Count;
				for (int i = 0; i < count; ++i)
				{
					if (choreographyActions[i] != null)
					{
						choreographyActions[i].Release();
					}
				}
				choreographyActions.Clear();
				choreographyActions = null;
			}
		}

		/// <summary>
		/// Starts actions from the index onward, going past each one that is non-blocking or ends
		/// as soon as it starts, and stops at the first blocking action that is still running.
		/// </summary>
		private void StartChoreographyAtIndex(int index)
		{
			UnitAction choreographyAction = choreographyActions[index];

			while (choreographyAction != null)
			{
				// This choreographyAction is running, no need to start it again
				if (choreographyAction.ActionStatus == ActionStatus.Running)
				{
					return;
				}

				// This choreographyAction has already ended, no need to start it again
				if (choreographyAction.ActionStatus == ActionStatus.Ended)
				{
					return;
				}

				// This choreographyAction is not blocking or just ended, start the next one
				choreographyAction.StartUnitAction();
				if (choreographyAction.ActionStatus == ActionStatus.Ended || !choreographyAction.IsBlockingAction)
				{
					index++;
					if (index < choreographyActions.Count)
					{
						choreographyAction = choreographyActions[index];
					}
					else
					{
						// No action left to start
						return;
					}
				}
				// The choreographyActions started blocks the next ones from being started
				else
				{
					return;
				}
			}
		}
	}
}
