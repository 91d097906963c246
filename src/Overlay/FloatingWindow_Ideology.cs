/*
 * Draws a debug panel for the local empire's ideology: its axes with buttons to nudge each one,
 * the unlocked axis combination, and the cultural proximity to the other empires. Each draw
 * checks, in order, for the runtime service, a loaded runtime in the in-game state, a started
 * presentation and an enabled game snapshot, and shows a waiting label at the first that is
 * missing. Values come from the snapshot's presentation data, and every button posts an order to
 * the sandbox rather than changing data here, so a change shows only once a later snapshot carries
 * it.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Ideology : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		/// <summary>
		/// Null until a Repaint event finds the service; it is set nowhere else, so once found it
		/// stays for the window's lifetime.
		/// </summary>
		protected IRuntimeService RuntimeService { get; private set; }

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			if (!IsVisible)
			{
				return;
			}
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			if (RuntimeService == null)
			{
				using (new GUILayout.VerticalScope("Widget.ClientArea"))
				{
					GUILayout.Label("Waiting for the runtime service...");
				}
				// The lookup waits for a Repaint event so the set of controls stays the same
				// between the Layout and Repaint events of one frame, as GUILayout requires; the
				// next frame then takes the other branch.
				if (Event.current.type == EventType.Repaint)
				{
					RuntimeService = Services.GetService<IRuntimeService>();
				}
			}
			else
			{
				if (RuntimeService.Runtime == null || !RuntimeService.Runtime.HasBeenLoaded || RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for the runtime...");
						// Returning inside the using still disposes the scope, which closes the
						// vertical group, so the layout stays balanced.
						return;
					}
				}
				if (RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for the runtime state...");
						return;
					}
				}
				if (!Presentation.Presentation.HasBeenStarted)
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for the presentation...");
						return;
					}
				}
				if (Snapshots.GameSnapshot == null || !Snapshots.GameSnapshot.Enabled)
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for snapshots...");
						return;
					}
				}
				using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Height(128f)))
				{
					GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
					// The local empire index picks this empire's entry in EmpireInfo and also
					// marks its own row in the proximity list below, so it must lie within
					// EmpireInfo.
					int empireIndex = presentationData.LocalEmpireInfo.EmpireIndex;
					IdeologyInfo ideologyInfo = presentationData.EmpireInfo[empireIndex].IdeologyInfo;
					// Scanned before the header is drawn so the Clear debug button can be greyed
					// out when no axis carries a debug value.
					bool hasAnyDebugValue = false;
					int rowCount = ideologyInfo.AxisInfo.Length;
					for (int i = 0; i < rowCount; i++)
					{
						if (ideologyInfo.AxisInfo[i].HasDebugValue)
						{
							hasAnyDebugValue = true;
						}
					}
					using (new GUILayout.HorizontalScope())
					{
						GUILayout.Label("Ideological axes :");
						GUILayout.FlexibleSpace();
						// The short-circuit means the unlock button is drawn only while the axes
						// are still locked.
						if (!ideologyInfo.AreAxesUnlocked && GUILayout.Button("Unlock axes", "PopupWindow.ToolbarButton", GUILayout.Width(125f)))
						{
							SandboxManager.PostOrder(new OrderUnlockIdeologicalAxes());
						}
						GUI.enabled = hasAnyDebugValue;
						if (GUILayout.Button("Clear debug", "PopupWindow.ToolbarButton", GUILayout.Width(125f)))
						{
							SandboxManager.PostOrder(new OrderClearIdeologicalAxesDebug());
						}
					}
					// Reset after the header, otherwise a disabled Clear debug state would grey
					// out every axis row below.
					GUI.enabled = true;
					for (int j = 0; j < rowCount; j++)
					{
						IdeologicalAxisInfo ideologicalAxisInfo = ideologyInfo.AxisInfo[j];
						using (new GUILayout.HorizontalScope())
						{
							GUILayout.Label(ideologicalAxisInfo.AxisName.ToString(), GUILayout.Width(200f));
							// For example, a value of 3 with orientation name Left in section 1
							// shows as "3 -> Left : 1".
							GUILayout.Label(ideologicalAxisInfo.Value.ToString() + " -> " + ideologicalAxisInfo.OrientationName.ToString() + " : " + ideologicalAxisInfo.SectionIndex, GUILayout.Width(200f));
							GUILayout.FlexibleSpace();
							// Each click posts one order with a delta of -1 or +1 for this axis
							// name; no range check is made here.
							if (GUILayout.Button("-", "PopupWindow.ToolbarButton", GUILayout.Width(25f)))
							{
								SandboxManager.PostOrder(new OrderModifyIdeologicalAxis
								{
									IdeologicalAxisName = ideologicalAxisInfo.AxisName,
									Delta = -1
								});
							}
							if (GUILayout.Button("+", "PopupWindow.ToolbarButton", GUILayout.Width(25f)))
							{
								SandboxManager.PostOrder(new OrderModifyIdeologicalAxis
								{
									IdeologicalAxisName = ideologicalAxisInfo.AxisName,
									Delta = 1
								});
							}
						}
					}
					GUILayout.Space(10f);
					using (new GUILayout.HorizontalScope())
					{
						// Greys the label while the combination is locked; it is set back to true
						// before the unlock button so that button stays clickable.
						GUI.enabled = ideologyInfo.IsCombinationUnlocked;
						GUILayout.Label("Combination :", GUILayout.Width(85f));
						GUILayout.FlexibleSpace();
						if (!ideologyInfo.IsCombinationUnlocked)
						{
							GUI.enabled = true;
							if (GUILayout.Button("Unlock combination", "PopupWindow.ToolbarButton", GUILayout.Width(125f)))
							{
								SandboxManager.PostOrder(new OrderUnlockIdeologicalCombintation());
							}
						}
						else
						{
							GUILayout.Label(Cyrotor.Mercury.UI.Utils.DataUtils.GetLocalizedTitle(ideologyInfo.IdeologicalCombination));
						}
					}
					GUI.enabled = true;
					GUILayout.Space(10f);
					GUILayout.Label("Cultural proximities :");
					// rowCount now counts empires. The index k is an empire index, so the local
					// empire's row is greyed and shows "-".
					rowCount = ideologyInfo.CulturalProximityPerEmpire.Length;
					for (int k = 0; k < rowCount; k++)
					{
						using (new GUILayout.HorizontalScope())
						{
							// Set on every row, so only the local empire's row is greyed and the
							// next row is enabled again.
							GUI.enabled = k != empireIndex;
							GUILayout.Label("Empire " + k + " :");
							GUILayout.FlexibleSpace();
							if (k == empireIndex)
							{
								GUILayout.Label("-");
							}
							else
							{
								CulturalProximityInfo culturalProximityInfo = ideologyInfo.CulturalProximityPerEmpire[k];
								GUILayout.Label(culturalProximityInfo.CulturalProximityDefinitionName.ToString() + " (" + culturalProximityInfo.Value.ToString() + ")");
							}
						}
					}
					GUI.enabled = true;
				}
			}
		}
	}
}
