/*
 * Draws a debug window listing each empire-wide construction definition with buttons to place it
 * or cancel it. It runs the same readiness chain as other debug windows, plus checks that the
 * placement-cursor snapshot exists and the game snapshot is enabled, before drawing the list.
 * Place switches the presentation cursor to placement mode for that definition. Cancel posts a
 * cancel order. Each row's allocation state is read from the game snapshot's presentation data.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using System;
using UnityEngine;

public class FloatingWindow_EmpireWideConstructionUtils : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	/// <summary>
	/// Null until Draw fetches it during a Repaint event.
	/// </summary>
	protected IRuntimeService RuntimeService { get; private set; }

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) });
		this.Draw();
		GUILayout.EndVertical();
	}

	private void Draw()
	{
		if (this.RuntimeService != null)
		{
			if (this.RuntimeService.Runtime != null && this.RuntimeService.Runtime.HasBeenLoaded)
			{
				if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState != null)
				{
					if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_InGame))
					{
						if (Presentation.HasBeenStarted)
						{
							// Unlike the readiness checks elsewhere, this one also requires the
							// game snapshot to be enabled.
							if (Snapshots.GameSnapshot != null && Snapshots.EmpireWideConstructionPlacementCursorSnapshot != null && Snapshots.GameSnapshot.Enabled)
							{
								this.DrawEmpireWideConstructionList();
							}
							else
							{
								GUILayout.Label("Waiting for the snapshots...", Array.Empty<GUILayoutOption>());
							}
						}
						else
						{
							GUILayout.Label("Waiting for the presentation...", Array.Empty<GUILayoutOption>());
						}
					}
					else
					{
						GUILayout.Label("Waiting for the runtime state...", Array.Empty<GUILayoutOption>());
					}
				}
				else
				{
					GUILayout.Label("Waiting for the runtime...", Array.Empty<GUILayoutOption>());
				}
			}
			else
			{
				GUILayout.Label("Waiting for the runtime...", Array.Empty<GUILayoutOption>());
			}
		}
		else
		{
			GUILayout.Label("Waiting for the runtime service...", Array.Empty<GUILayoutOption>());
			if (Event.current.type == EventType.Repaint)
			{
				// Assigned only during Repaint so the Layout and Repaint passes of one cycle draw
				// the same controls.
				this.RuntimeService = Services.GetService<IRuntimeService>();
			}
		}
	}

	private void DrawEmpireWideConstructionList()
	{
		// The list area has a fixed height of 350 and scrolls inside it.
		using (new GUILayout.VerticalScope("Widget.ClientArea", new GUILayoutOption[] { GUILayout.Height(350f) }))
		{
			GUILayout.Space(5f);
			// Kept in a field so the scroll offset survives from one frame to the next.
			this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, Array.Empty<GUILayoutOption>());
			foreach (ConstructibleDefinition item in Databases.GetDatabase<ConstructibleDefinition>(false))
			{
				EmpireWideConstructionDefinition empireWideConstructionDefinition = item as EmpireWideConstructionDefinition;
				// Constructibles of any other kind are skipped and get no row.
				if (!(empireWideConstructionDefinition == null))
				{
					// The first entry whose definition matches decides the value. If no entry
					// matches, the row counts as not allocated, so its Cancel button stays
					// disabled.
					bool isAllocated = false;
					for (int j = 0; j < Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Length; j++)
					{
						if (Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[j].Definition == empireWideConstructionDefinition)
						{
							isAllocated = Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[j].IsAllocated;
							break;
						}
					}
					using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>()))
					{
						// Re-enabled at the start of each row so the name label is not greyed by
						// the previous row's Cancel state.
						GUI.enabled = true;
						GUILayout.Label(item.Name.ToString(), Array.Empty<GUILayoutOption>());
						GUILayout.FlexibleSpace();
						// Artificial wonders are listed, but both their buttons are disabled.
						GUI.enabled = (item as ArtificialWonderDefinition) == null;
						if (GUILayout.Button("Place", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(75f) }))
						{
							// A default entity GUID is passed, so the cursor is not tied to any
							// particular entity.
							Presentation.PresentationCursorController.ChangeToEmpireWideConstructionPlacementCursor(item.Name, default(SimulationEntityGUID));
						}
						// Cancel can be clicked only for a construction that is currently
						// allocated and is not a wonder.
						GUI.enabled = (isAllocated && (item as ArtificialWonderDefinition) == null);
						if (GUILayout.Button("Cancel", "PopupWindow.ToolbarButton", new GUILayoutOption[] { GUILayout.Width(75f) }))
						{
							SandboxManager.PostOrder(new OrderCancelEmpireWideConstruction
							{
								EmpireWideConstructionName = empireWideConstructionDefinition.Name
							});
						}
					}
				}
			}
			// Reset after the loop so controls drawn after the list are not left disabled by the
			// last row's Cancel state.
			GUI.enabled = true;
			GUILayout.Space(5f);
			GUILayout.EndScrollView();
		}
	}

	private Vector2 scrollPosition;
}
