/*
 * Floating window for launching a custom map. It keeps an empire count and a map name edited in
 * the window. Pressing Play asks the runtime state machine to move to staging with a custom-map
 * parameter built from those two values.
 */
using System;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	public class FloatingWindow_CustomMap : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Label(string.Format("EmpireCount {0}", this.empireCount), new GUILayoutOption[0]);
			if (GUILayout.Button("-", new GUILayoutOption[]
			{
				GUILayout.MaxWidth(32f)
			}))
			{
				// Clamps the count to at least 2, so pressing minus at 2 leaves it at 2.
				this.empireCount = Math.Max(this.empireCount - 1, 2);
			}
			if (GUILayout.Button("+", new GUILayoutOption[]
			{
				GUILayout.MaxWidth(32f)
			}))
			{
				// Clamps the count to at most 8.
				this.empireCount = Math.Min(this.empireCount + 1, 8);
			}
			GUILayout.EndHorizontal();
			this.mapName = GUILayout.TextField(this.mapName, new GUILayoutOption[0]);
			if (GUILayout.Button("Play", new GUILayoutOption[0]))
			{
				IRuntimeService service = Services.GetService<IRuntimeService>();
				// Exact type comparison, so only the out-of-game state itself allows a launch, not
				// a type derived from it. Pressing Play anywhere else does nothing.
				if (service != null && service.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_OutGame))
				{
					RuntimeStateParameter parameter = new RuntimeStateCustomMapParameter(this.mapName, this.empireCount);
					service.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), new object[]
					{
						parameter
					});
				}
			}
		}

		private int empireCount = 2;

		private string mapName = "Default";
	}
}
