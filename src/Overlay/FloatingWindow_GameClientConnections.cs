/*
 * Draws an overlay window that lists every client connection held by the session's game server,
 * followed by a monospaced line with one character per position of the session metadata string
 * "gcs". Each IMGUI event draws the connections, and only repaint events rebuild the state line,
 * which is cached in a field between events. The rebuild copies the metadata string into a reused
 * StringBuilder and replaces each 'p' with 'l'. Where that index has a session slot and sandbox
 * presentation data is available, it then writes a letter chosen from the sandbox state of the
 * remote entry whose network identifier matches the slot's assigned user.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Session;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_GameClientConnections : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private ISessionService sessionService;

		/// <summary>
		/// Last rebuilt state line. It stays null until non-empty metadata has been processed, and
		/// it keeps its old value while the metadata is empty.
		/// </summary>
		private string gameClientStates;

		/// <summary>
		/// Reused on every rebuild so that repaints do not allocate a new builder.
		/// </summary>
		private StringBuilder stringBuilder;

		protected override void Awake()
		{
            base.Awake();
            stringBuilder = new StringBuilder(16);
        }

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical((GUIStyle)"Widget.ClientArea", new GUILayoutOption[1] { GUILayout.ExpandWidth(true) });
            if (sessionService != null)
            {
                if (sessionService.Session != null)
				{
                    Session.Session session = (Session.Session)sessionService.Session;
                    if (session.GameServer != null)
					{
                        foreach (GameClientConnection value in session.GameServer.ClientConnections.Values)
						{
                            DrawGameClientConnection(value);
						}
					}
                    else
					{
						GUILayout.Label("Waiting for the game server...");
					}
					GUILayout.Space(4f);
					// The metadata is read and the text is rebuilt once per repaint, not on every
					// layout or input pass of the same frame.
					if (Event.current.type == EventType.Repaint)
					{
						string metadata = ((IMetadataReader)session.Metadata).GetMetadata<string>("gcs", string.Empty);
                        UpdateGameClientState(metadata);
					}
                    GUILayout.Label(gameClientStates, "PopupWindow.MonospacedLabel", Array.Empty<GUILayoutOption>());
				}
				else
				{
					GUILayout.Label("Waiting for the session...");
				}
			}
			else
			{
				GUILayout.Label("Waiting for the session service...");
				if (Event.current.type == EventType.Repaint)
				{
                    // The lookup is retried on each repaint until it returns a service, and after
                    // that it is not fetched again.
                    sessionService = Services.GetService<ISessionService>();
				}
			}
			GUILayout.EndVertical();
		}

		private static void DrawGameClientConnection(GameClientConnection clientConnection)
		{
			GUILayout.BeginVertical((GUIStyle)"PopupWindow.Frame", new GUILayoutOption[1] { GUILayout.Width(630f) });
			GUILayout.Label(clientConnection.NetworkIdentifier.ToString(), (GUIStyle)"PopupWindow.Toolbar", new GUILayoutOption[1] { GUILayout.ExpandWidth(true) });
			GUILayout.Label("Flags: " + clientConnection.Flags.ToString(), Array.Empty<GUILayoutOption>());
			if (clientConnection.GameClientState != null)
			{
				GUILayout.Label("State: " + clientConnection.GameClientState?.ToString(), Array.Empty<GUILayoutOption>());
			}
			GUILayout.EndVertical();
		}

		private void UpdateGameClientState(string gameClientStates)
		{
			// Empty or null metadata leaves the previous text in place.
			if (string.IsNullOrEmpty(gameClientStates))
			{
				return;
			}
			// Indices at or past the slot count keep 'l'. For example, with "ppx" and one slot,
			// index 0 may get a state letter, index 1 becomes 'l', and 'x' is copied unchanged.
			int count = ((Session.Session)sessionService.Session).Slots.Count;
			stringBuilder.Clear();
			stringBuilder.Append(gameClientStates);
			for (int i = 0; i < gameClientStates.Length; i++)
			{
				if (gameClientStates[i] != 'p')
				{
					continue;
				}
				// This is the default for a 'p'. It remains when the snapshot is disabled, no
				// entry matches, the state type is null, or the state name is not listed below.
				stringBuilder[i] = 'l';
				if (i >= count)
				{
					continue;
				}
				SessionSlot sessionSlot = ((Session.Session)sessionService.Session).Slots[i];
				if (!Snapshots.SandboxSnapshot.Enabled || Snapshots.SandboxSnapshot.PresentationData == null)
				{
					continue;
				}
				SandboxSnapshot.Data presentationData = Snapshots.SandboxSnapshot.PresentationData;
				// Only the first entry whose network identifier matches the slot's user is used,
				// because every path after a match breaks out of this loop.
				for (int j = 0; j < presentationData.RemoteSandboxReplicatedDataCount; j++)
				{
					if (presentationData.RemoteSandboxReplicatedData[j].NetworkIdentifier != sessionSlot.AssignedUser?.NetworkIdentifier)
					{
						continue;
					}
					if (presentationData.RemoteSandboxReplicatedData[j].SandboxStateType == null)
					{
						break;
					}
					// The state type's name selects the letter, and several states share a letter.
					// For example, any turn state or the game-over state gives 'P'.
					switch (presentationData.RemoteSandboxReplicatedData[j].SandboxStateType.Name)
					{
					case "SandboxState_Bootstrapper":
					case "SandboxState_WaitingForLocalPresentation":
						stringBuilder[i] = 'L';
						break;
					case "SandboxState_WaitingForRemotePresentations":
						stringBuilder[i] = 'R';
						break;
					case "SandboxState_GameOver":
					case "SandboxState_ScenarioEditionBegin":
					case "SandboxState_ScenarioEditionMain":
					case "SandboxState_TurnBegin":
					case "SandboxState_TurnMain":
					case "SandboxState_TurnFinish":
					case "SandboxState_TurnFinished":
					case "SandboxState_TurnEnd":
					case "SandboxState_TurnEnded":
						stringBuilder[i] = 'P';
						break;
					case "SandboxState_AutoSave":
						stringBuilder[i] = 'A';
						break;
					case "SandboxState_NetworkDump":
					case "SandboxState_NetworkSynchronization":
						stringBuilder[i] = 'N';
						break;
					case "SandboxState_NetworkDesynchronized":
						stringBuilder[i] = 'X';
						break;
					case "SandboxState_Rehost_Failed":
					case "SandboxState_Rehost_Synchronize":
					case "SandboxState_Rehost_ElectAuthority":
					case "SandboxState_Rehost_Finalize":
						stringBuilder[i] = 'H';
						break;
					}
					break;
				}
			}
			this.gameClientStates = stringBuilder.ToString();
		}
	}
}
