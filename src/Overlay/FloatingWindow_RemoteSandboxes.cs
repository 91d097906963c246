/*
 * Floating overlay window that reads the current sandbox snapshot's presentation data on each draw
 * and shows its frame, server identifier, state and order serials. It then draws one framed block
 * per remote sandbox entry, local entries first and replicated ones after. It also has a toggle
 * bound directly to a static flag on the sandbox manager.
 */
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_RemoteSandboxes : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

			// Both the snapshot and its presentation data must be non-null; the pattern binds the
			// data to a local that the later lines read.
			if (Snapshots.SandboxSnapshot is not null && Snapshots.SandboxSnapshot.PresentationData is { } data)
			{
				GUILayout.Label("Local Data", "PopupWindow.Heading1");
				GUILayout.Label("Frame: " + data.Frame);
				GUILayout.Label("Game Server Identifier: " + data.GameServerIdentifier);
				GUILayout.Label("Sandbox State: " + data.CurrentSandboxStateName);
				GUILayout.Label("Last Order Serial (/AutoSave): " + data.LastOrderSerial + " / " + data.LastOrderInAutoSaveSerial);
				// The toggle's return value is written back on every draw, so the static flag
				// follows the checkbox.
				SandboxManager.DropReceivedOrders = GUILayout.Toggle(SandboxManager.DropReceivedOrders, "Drop received orders", GUILayout.Width(200f));

				GUILayout.Label("Local Data", "PopupWindow.Heading1");
				// The count field, not the array's length, bounds the loop, so only that many
				// entries are drawn.
				for (int i = 0; i < data.RemoteSandboxLocalDataCount; i++)
				{
					DrawRemoteSandboxData(data.RemoteSandboxLocalData[i]);
				}

				GUILayout.Label("Replicated Data", "PopupWindow.Heading1");
				for (int i = 0; i < data.RemoteSandboxReplicatedDataCount; i++)
				{
					DrawRemoteSandboxData(data.RemoteSandboxReplicatedData[i]);
				}
			}
			else
			{
				GUILayout.Label("Waiting for a SandboxSnapshot...");
			}

			GUILayout.EndVertical();
		}

		/// <summary>
		/// Overload chosen for local entries. It prints "&lt;null&gt;" when no state type is set
		/// and adds the last processed order serial.
		/// </summary>
		private void DrawRemoteSandboxData(RemoteSandboxLocalData remoteSandboxLocalData)
		{
			GUILayout.BeginVertical("PopupWindow.Frame", GUILayout.Width(580f));
			GUILayout.Label("Identifier: " + remoteSandboxLocalData.Identifier, "PopupWindow.Toolbar", GUILayout.ExpandWidth(true));
			GUILayout.Label("Sandbox State: " + (remoteSandboxLocalData.SandboxStateType != null ? remoteSandboxLocalData.SandboxStateType.Name : "<null>"));
			GUILayout.Label("Last Order Serial: " + remoteSandboxLocalData.LastProcessedOrderSerial);
			GUILayout.EndVertical();
		}

		private void DrawRemoteSandboxData(RemoteSandboxReplicatedData remoteSandboxReplicatedData)
		{
			GUILayout.BeginVertical("PopupWindow.Frame", GUILayout.Width(580f));
			GUILayout.Label("Identifier: " + remoteSandboxReplicatedData.NetworkIdentifier, "PopupWindow.Toolbar", GUILayout.ExpandWidth(true));
			GUILayout.Label("Sandbox State: " + (remoteSandboxReplicatedData.SandboxStateType != null ? remoteSandboxReplicatedData.SandboxStateType.Name : "<null>"));
			GUILayout.EndVertical();
		}
	}
}
