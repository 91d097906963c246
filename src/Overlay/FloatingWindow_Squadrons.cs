/*
 * Draws an in-game window that lists the local empire's squadrons. From it you can disband a
 * squadron and, for the squadron under the presentation cursor, toggle patrol per unit and change
 * which units are selected. Each call to Draw walks a chain of readiness checks and stops at the
 * first that fails, showing a waiting label. Squadron rows come from the game snapshot. Unit rows
 * come from the squadron cursor snapshot, which Draw starts and OnBecomeInvisible stops. Changes
 * to the simulation are posted as orders through SandboxManager.PostOrder, while selection changes
 * go straight to the cursor.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	// This code create a "Squadrons" floating window and add it to the overlay.
	// Inside the created window, there is a ton of informations needed to interact with Squadrons
	public class FloatingWindow_Squadrons : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private UnityEngine.Vector3 patrollingCenter;
		private float[] values = new float[6];
		private List<UnityEngine.Vector3> patrollingPoints = new List<UnityEngine.Vector3>();
		private List<UnityEngine.Vector3> sortedTerritoryCenters = new List<UnityEngine.Vector3>();
		private UnitMovementType movementType;
		private Direction hexDir;
		/// <summary>
		/// Squadron the cursor snapshot was last started for. It is compared on every draw, so
		/// moving the cursor to another squadron restarts the snapshot.
		/// </summary>
		private SimulationEntityGUID snapshotSquadronGuid;
		/// <summary>
		/// Stays null until Draw finds the service. After that it is kept and not looked up again.
		/// </summary>
		protected IRuntimeService RuntimeService
		{
			get;
			private set;
		}
		/// <summary>
		/// Stops the Players activation when the window is hidden. The stored squadron GUID is left
		/// unchanged, but IsActive then reports false, so Draw starts the snapshot again once the
		/// window is shown.
		/// </summary>
		protected override void OnBecomeInvisible()
		{
			base.OnBecomeInvisible();
			if (Snapshots.SquadronCursorSnapshot != null)
			{
				Cyrotor.Mercury.Interop.Snapshots.SquadronCursorSnapshot.Stop(SquadronCursorSnapshot.ActivationFlags.Players);
			}
		}
		protected override void OnDrawWindowClientArea(Int32 instanceId)
		{
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
			Draw();
			GUILayout.EndVertical();
		}
		private void Draw()
		{
			if (RuntimeService == null)
			{
				GUILayout.Label("Waiting for the runtime service...");
				// The lookup runs only during Repaint. IMGUI lays out and repaints in separate
				// passes, so setting the service during Layout would draw controls in Repaint that
				// were never laid out.
				if (Event.current.type == EventType.Repaint)
				{
					RuntimeService = Services.GetService<IRuntimeService>();
				}
				return;
			}

			if (RuntimeService.Runtime == null || !RuntimeService.Runtime.HasBeenLoaded)
			{
				GUILayout.Label("Waiting for the runtime...");
				return;
			}

			if (RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
			{
				GUILayout.Label("Waiting for the runtime...");
				return;
			}

			// This is an exact type match, so a state derived from RuntimeState_InGame still shows
			// the waiting label.
			if (RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
			{
				GUILayout.Label("Waiting for the runtime state...");
				return;
			}

			if (!Cyrotor.Mercury.Presentation.Presentation.HasBeenStarted)
			{
				GUILayout.Label("Waiting for the presentation...");
				return;
			}

			if (Snapshots.GameSnapshot == null || Snapshots.SquadronCursorSnapshot == null)
			{
				GUILayout.Label("Waiting for snapshots...");
				return;
			}

			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			// The cursor is null when the current cursor is not a SquadronCursor. In that case no
			// squadron counts as selected and no unit rows are drawn.
			Cyrotor.Mercury.Presentation.SquadronCursor squadronCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as Cyrotor.Mercury.Presentation.SquadronCursor;
			var empireIndex = presentationData.LocalEmpireInfo.EmpireIndex;

			GUILayout.Label("Empire : " + empireIndex);
			for (Int32 i = 0, count = presentationData.SquadronInfo.Length; i < count; i++)
			{
				SquadronInfo squadronInfo = presentationData.SquadronInfo[i];
				// Entries with a negative PoolAllocationIndex are skipped, and so are squadrons of
				// other empires.
				if (squadronInfo.PoolAllocationIndex >= 0 && squadronInfo.EmpireIndex == empireIndex)
				{
					var cursorSelectSquadron = squadronCursor != null && squadronCursor.EntityGUID == (SimulationEntityGUID)squadronInfo.SimulationEntityGUID;

					// The unit snapshot is started lazily once the cursor points at one of the
					// local squadrons, and started again on the squadron selected next. The
					// IsActive and squadron checks keep it from being restarted every frame.
					if (cursorSelectSquadron && (!Snapshots.SquadronCursorSnapshot.IsActive(SquadronCursorSnapshot.ActivationFlags.Players) || snapshotSquadronGuid != squadronCursor.EntityGUID))
					{
						Snapshots.SquadronCursorSnapshot.Start(squadronCursor.EntityGUID, null, 0, SquadronCursorSnapshot.ActivationFlags.Players);
						snapshotSquadronGuid = squadronCursor.EntityGUID;
					}

					GUILayout.Label(
						"Squadron #" + squadronInfo.SimulationEntityGUID
						+ " territory #" + squadronInfo.TerritoryIndex
						+ " tileIndex #" + squadronInfo.TileIndex
				   );

					GUILayout.BeginHorizontal();
					if (GUILayout.Button("Disband Squadron"))
					{
						// The disband order carries the squadron's own empire index, which the
						// filter above makes equal to the local one.
						SandboxManager.PostOrder(new OrderDisbandSquadron() { SquadronGuid = (SimulationEntityGUID)squadronInfo.SimulationEntityGUID }, squadronInfo.EmpireIndex);
					}

					if (cursorSelectSquadron)
					{
						if (GUILayout.Button("Select All Units"))
						{
							squadronCursor.SelectAll(SquadronCursorSnapshot.ActivationFlags.Players);
						}

						if (GUILayout.Button("Unselect All Units"))
						{
							squadronCursor.UnselectAll(SquadronCursorSnapshot.ActivationFlags.Players, true);
						}
					}
					GUILayout.EndHorizontal();

					if (!cursorSelectSquadron)
					{
						GUILayout.Label("\t Select this Squadron to get Unit infos");
						continue; // Only get SquadronUnits infos of selected Squadron
					}

					// From here on the squadron is the cursor's squadron, so the cursor snapshot's
					// arrays describe its units.
					var unitsInfo = Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo;
					if (unitsInfo == null)
					{
						GUILayout.Label("\t NO UNIT INFO IN SQUADRON CURSOR SNAPSHOT!!!");
						continue; // Something went wrong
					}

					var unitsState = Snapshots.SquadronCursorSnapshot.PresentationData.UnitState;
					if (unitsState == null)
					{
						GUILayout.Label("\t NO UNIT STATE IN SQUADRON CURSOR SNAPSHOT!!!");
						continue; // Something went wrong
					}

					for (int j = 0, countJ = unitsInfo.Length; j < countJ; j++)
					{
						UnitInfo unitInfo = unitsInfo[j];
						// unitsState is read at the same index as unitsInfo, so the two arrays
						// must be parallel and unitsState must be at least as long.
						SquadronState state = unitsState[j];
						var cursorSelectUnit = squadronCursor.IsSelected(unitInfo.SimulationEntityGUID);
						bool patrolling = state == SquadronState.Patrolling;
						GUILayout.Label(" SquadronUnit #" + unitInfo.SimulationEntityGUID + ": " + unitInfo.EntityName + " MoveRatio: " + unitInfo.MovementRatio + (patrolling ? " /patrolling" : " /idle"));

						// Add patrol toggle
						var unitCanUsePatrol = (Databases.GetDatabase<ConstructibleDefinition>().GetValue(unitInfo.UnitDefinitionName) as UnitDefinition).TagAsAbilities[19];
						// Only exact equality with FixedPoint.One counts as ready. For example, a
						// unit with MovementRatio 0.5 gets a disabled toggle.
						bool ready = unitInfo.MovementRatio == FixedPoint.One;

						GUILayout.BeginHorizontal();
						GUI.enabled = unitCanUsePatrol && ready;
						bool selectedPatrol = GUILayout.Toggle(patrolling, "Toggle Patrol " + (patrolling ? "OFF" : "ON"));
						// The toggle's value is fed from the snapshot state, not kept locally. It
						// differs from patrolling only on the click frame, and it goes on showing
						// the old state until the snapshot reports the change.
						if (patrolling != selectedPatrol)
						{
							SandboxManager.PostOrder(new OrderToggleUnitsPatrol()
							{
								SquadronGUID = (SimulationEntityGUID)squadronInfo.SimulationEntityGUID,
								ToggleState = selectedPatrol,
								UnitGUIDs = new SimulationEntityGUID[] { unitInfo.SimulationEntityGUID }
							});
						}
						GUI.enabled = true;
						// end patrol toggle

						if (cursorSelectSquadron)
						{
							// The label is built from a prefix. A selected unit gives "Uns" +
							// "elect Unit" = "Unselect Unit", and an unselected one gives "Select
							// Unit".
							bool squadronSelectionIsChanged = GUILayout.Toggle(cursorSelectUnit, (cursorSelectUnit ? "Uns" : "S") + "elect Unit");
							if (cursorSelectUnit != squadronSelectionIsChanged)
							{
								// Selection goes straight to the cursor with the Players flag, not
								// through an order. The true argument on unselect matches the one
								// passed to UnselectAll.
								if (squadronSelectionIsChanged)
								{
									squadronCursor.SelectUnit(unitInfo.SimulationEntityGUID, SquadronCursorSnapshot.ActivationFlags.Players);
								}
								else
								{
									squadronCursor.UnselectUnit(unitInfo.SimulationEntityGUID, SquadronCursorSnapshot.ActivationFlags.Players, true);
								}
							}
						}
						GUILayout.EndHorizontal();
					}
				}
			}

			// Runs once per draw, after all squadron rows, and only once every readiness check has
			// passed.
			DrawPatrolPath();
		}
		private void DrawPatrolPath()
		{
		}
	}
}
