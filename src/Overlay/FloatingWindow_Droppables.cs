/*
 * Draws a debug window for droppable chests. It waits for its services and requires a connected
 * player profile. While a game is running, it offers a button that grants a chest for the current
 * turn. It always lists the available chests per droppable type, each with an Unlock button. All
 * four services are resolved together in DrawWindow_NoService, and only the droppable service is
 * checked to decide whether they are ready.
 */
namespace Cyrotor.Mercury.Overlay
{
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Framework;
	using Cyrotor.Framework.Overlay;
	using Cyrotor.Framework.Runtime;
	using Cyrotor.Mercury.PlayerProfile;
	using Cyrotor.Mercury.Runtime;
	using UnityEngine;

	public class FloatingWindow_Droppables : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private IDroppableService droppableService;
		private IChestService chestService;
		private IPlayerProfileService playerProfileService;
		private Cyrotor.Framework.Runtime.IRuntimeService runtimeService;

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			// Nothing is laid out while the window is hidden.
			if (!this.IsVisible)
				return;

			// Resets the tint so colors set elsewhere in the GUI do not carry into this window.
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) });

			if (this.droppableService == null)
			{
				this.DrawWindow_NoService();
			}
			else if (this.playerProfileService.ConnectionStatus != PlayerProfileConnectionStatus.Connected)
			{
				this.DrawWindow_NeedConection();
			}
			else
			{
				// The drop button appears only when the runtime is loaded and its current state's
				// type is exactly RuntimeState_InGame; a subclass of that state would not match.
				if (this.runtimeService.Runtime != null && this.runtimeService.Runtime.HasBeenLoaded && this.runtimeService.Runtime.FiniteStateMachine.CurrentState != null &&  this.runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_InGame))
				{
					this.DrawWindow_DroppableChestDrop();
				}
				
				this.DrawWindow_DroppableChestList();
			}

			GUILayout.EndVertical();
		}

		private void DrawWindow_NeedConection()
		{
			GUILayout.Label("You need to be connected to the G2G");
		}

		private void DrawWindow_DroppableChestDrop()
		{
			// The turn number comes from the game snapshot's presentation data, so the button is
			// hidden unless snapshots are enabled.
			if (!Snapshots.GameSnapshot.Enabled)
				return;

			if(GUILayout.Button("Add chest"))
			{
				int turn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
                this.chestService.UnlockChest(turn);
			}
		}

		private void DrawWindow_DroppableChestList()
		{
			foreach(var chest in this.droppableService.AvailableChestsByDroppableType)
			{
				GUILayout.BeginHorizontal();
				// The dictionary key is cast to DroppableModifiers, so the label and the OpenChest
				// call use the enum name for that type.
				var type = (DroppableModifiers)chest.Key;
				GUILayout.Label(string.Format("Chest type : {0} : {1}", type.ToString(), chest.Value));

				if (GUILayout.Button("Unlock"))
				{
					this.droppableService.OpenChest(type);
				}

				GUILayout.EndHorizontal();
			}
		}

		private void DrawWindow_NoService()
		{
			GUILayout.Label("Waiting for the services...");
			// The same Layout-only lookup keeps the control count stable between the Layout and
			// Repaint passes.
			if (Event.current.type == EventType.Layout)
			{
                this.droppableService = Services.GetService<IDroppableService>();
				this.runtimeService = Services.GetService<IRuntimeService>();
				this.chestService = Services.GetService<IChestService>();
				this.playerProfileService = Services.GetService<IPlayerProfileService>();
			}
		}

		private void DrawWindow_NoRuntime()
		{
			GUILayout.Label("Waiting for the runtime...");
		}
	}
}
