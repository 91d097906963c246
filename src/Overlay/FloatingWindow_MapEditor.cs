/*
 * Offers a map name field and buttons that move the runtime state machine between the out-game
 * state and the map editor. Which button appears depends on the current state type: Outgame inside
 * the map editor, Map Editor in the out-game state, and none in any other state.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_MapEditor : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
		/// <summary>
		/// Looked up on each draw until found, then reused.
		/// </summary>
		[NonSerialized]
		private IRuntimeService runtimeService;

		public string MapName = "Default";

		protected override void OnDrawWindowClientArea(int instanceId)
		{			
			this.MapName = GUILayout.TextField(this.MapName, new GUILayoutOption[] { });
			this.runtimeService = (this.runtimeService ?? Services.GetService<IRuntimeService>());
			GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[]
			{
				GUILayout.ExpandWidth(true)
			});
			// Every link from service to current state is checked so the type lookup below cannot
			// dereference null.
			if (this.runtimeService == null || this.runtimeService.Runtime == null || this.runtimeService.Runtime.FiniteStateMachine == null || this.runtimeService.Runtime.FiniteStateMachine.CurrentState == null)
			{
				GUILayout.Label("Not available in current state.", new GUILayoutOption[] { });
			}
			else
			{
				Type type = this.runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType();
				if (this.runtimeService.Runtime.FiniteStateMachine.CurrentState != null && type == typeof(RuntimeState_MapEditor) && GUILayout.Button("Outgame", new GUILayoutOption[] { }))
				{
					this.runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), null);
				}
				if (type == typeof(RuntimeState_OutGame) && GUILayout.Button("Map Editor", new GUILayoutOption[] { }))
				{
					// With MapName "Default" the path is GameDirectory/Maps/Default + WorldFileExtension.
					string savename = System.IO.Path.Combine(Cyrotor.Framework.Application.GameDirectory, "Maps", this.MapName + WorldFile.WorldFileExtension);
					// The editor state receives a null Guid together with the map path built from
					// the name field.
					RuntimeStateMapEditorParameter runtimeStateMapEditorParameter = new RuntimeStateMapEditorParameter(Cyrotor.Framework.Guid.Null, savename);
					this.runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_MapEditor), new object[]
					{
						runtimeStateMapEditorParameter
					});
				}
			}
			// No branch returns early, so this always closes the group opened above.
			GUILayout.EndVertical();
		}
    }
}
