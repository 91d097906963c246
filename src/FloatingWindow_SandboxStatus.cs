/* FloatingWindow_SandboxStatus.cs */

using System;
using System.Text;

using UnityEngine;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Themes;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;

/// <summary>
/// Status window that shows one bracketed symbol per major empire, built from the game and sandbox
/// snapshots and the current session.
/// </summary>
public class FloatingWindow_SandboxStatus : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	#region Private fields
	/// <summary>
	/// Spinner frames, cycled by time while an empire is in a turn-ending or autosave state.
	/// </summary>
	private static string animation1 = "/-\\|";
	/// <summary>
	/// Fetched lazily during a repaint, not in Awake, because the service may not be bound yet when
	/// the window wakes.
	/// </summary>
	private ISessionService sessionService = null;
	private Cyrotor.Mercury.Session.Session session = null;
	private Boolean popupWindowManagerIsVisible = false;
	/// <summary>
	/// Reused buffer that Tick clears and refills, avoiding a new string builder each frame.
	/// </summary>
	private StringBuilder stringBuilder = null;
	#endregion

	#region Protected methods
	protected override void OnBecomeInvisible()
	{
		base.OnBecomeInvisible();
	}

	protected override void Awake()
	{
		base.Awake();
		// Keeps the pinned flag in step with the popup window manager's visibility.
		PopupWindowManager.VisibilityChanged += new Action<bool>(this.PopupWindowManager_VisibilityChanged);

		this.stringBuilder = new StringBuilder(512);
	}

	protected override void OnBecomeVisible()
	{
		base.OnBecomeVisible();
	}

	protected override void OnDrawWindowTitle(int instanceId)
	{ }

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;

		GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(expand: true));

		if (this.sessionService != null)
		{
			if (this.session != null)
			{
				// Content is shown only when the service, a session and both enabled snapshots are
				// present; each missing piece gets its own waiting message.
				if (Cyrotor.Mercury.Interop.Snapshots.GameSnapshot != null && Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.Enabled && Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot != null && Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.Enabled)
				{
					// The label is drawn on every event, but its text is rebuilt only on Repaint,
					// once per frame.
					if (Event.current.type == EventType.Repaint)
						Tick();

					// Content ...
					GUILayout.Label(this.stringBuilder.ToString(), "PopupWindow.MonospacedLabel");
				}
				else
				{
					// No snapshot available ...
					GUILayout.Label("Waiting for the sandbox snapshot...");
				}
			}
			else
			{
				// No session available ...
				GUILayout.Label("Waiting for a session...");
			}
		}
		else
		{
			// No session service available ...
			GUILayout.Label("Waiting for the session service...");

			if (Event.current.type == EventType.Repaint)
			{
				// Once the service is found this branch is not reached again, so the SessionChange
				// handler is subscribed only once.
				this.sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
				if (this.sessionService != null)
				{
					this.sessionService.SessionChange += new EventHandler<SessionChangeEventArgs>(this.SessionService_SessionChange);
					// The cast yields null for sessions of another type, which keeps the window on
					// "Waiting for a session...".
					this.session = this.sessionService.Session as Cyrotor.Mercury.Session.Session;
				}
			}
		}

		GUILayout.EndVertical();

		// Check to collapse the window ...
		if (Event.current.type == EventType.MouseDown && Event.current.button == 0 && Event.current.clickCount == 2)
			ShowWindow(false, null);
	}
	#endregion

	#region Private methods
	private void PopupWindowManager_VisibilityChanged(Boolean newVisibility)
	{
		this.popupWindowManagerIsVisible = newVisibility;
		// The window is pinned while the popup window manager is hidden and unpinned while it is
		// shown.
		this.IsPinned = !this.popupWindowManagerIsVisible;
	}

	private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
	{
		// Actions not listed leave the tracked session unchanged.
		switch (e.SessionChangeAction)
		{
			case SessionChangeAction.Created:
			case SessionChangeAction.Loaded:
			case SessionChangeAction.ReplayCreated:
				this.session = e.Session as Cyrotor.Mercury.Session.Session;
				break;
			case SessionChangeAction.Finished:
			case SessionChangeAction.ReplayFinished:
				this.session = null;
				break;
		}
	}

	/// <summary>
	/// Used to update the sandbox status.
	/// </summary>
	private void Tick()
	{
		this.stringBuilder.Clear();

		Int32 numberOfMajorEmpires = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
		for (Int32 i = 0; i < numberOfMajorEmpires; i++)
		{
			// '?' remains when a human empire has a slot but no matching remote replicated data.
			Char symbol = '?';

			EmpireInfo localEmpireInfo = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[i];

			if (localEmpireInfo.IsAlive == false)
			{
				symbol = 'X';
			}
			else if (localEmpireInfo.IsControlledByHuman == false)
			{
				// Non-human empires use lower-case letters: 'b' in battle, 'r' ready, 'µ'
				// otherwise; a dead empire is 'X' whatever its controller.
				symbol = localEmpireInfo.IsInBattle ? 'b' : localEmpireInfo.IsReady ? 'r' : 'µ';
			}
			else
			{
				// Skipping here appends no brackets for this empire, so later symbols shift one
				// position left.
				if (this.session == null || i >= this.session.Slots.Count)
					continue;

				SessionSlot sessionSlot = this.session.Slots[i];

				Cyrotor.Mercury.Interop.SandboxSnapshot.Data sandboxSnapshot = Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData;
				// Linear search for the replicated entry whose network identifier matches the
				// slot's assigned user; the break after the switch stops at the first match.
				for (Int32 j = 0; j < sandboxSnapshot.RemoteSandboxReplicatedDataCount; j++)
				{
					if (sessionSlot.AssignedUser != null &&
						sandboxSnapshot.RemoteSandboxReplicatedData[j].NetworkIdentifier == sessionSlot.AssignedUser.NetworkIdentifier &&
						sandboxSnapshot.RemoteSandboxReplicatedData[j].SandboxStateType != null)
					{
						switch (sandboxSnapshot.RemoteSandboxReplicatedData[j].SandboxStateType.Name)
						{
							case "SandboxState_Bootstrapper":
							case "SandboxState_ScenarioEditionBegin":
							case "SandboxState_ScenarioEditionMain":
							case "SandboxState_GameOver":
								symbol = 'O';
								break;
							case "SandboxState_TurnBegin":
								symbol = '>';
								break;
							case "SandboxState_TurnMain":
								// Upper-case 'B' and 'R' mirror the non-human letters; a blank
								// means the human is still playing the turn.
								symbol = localEmpireInfo.IsInBattle ? 'B' : localEmpireInfo.IsReady ? 'R' : ' ';
								break;
							case "SandboxState_TurnFinish":
								symbol = 'F';
								break;
							case "SandboxState_TurnEnd":
							case "SandboxState_TurnEnded":
							case "SandboxState_TurnFinished":
							case "SandboxState_AutoSave":
								// Four frames per second: at 2.6 seconds, 2.6 × 4 = 10.4,
								// truncated to 10, and 10 % 4 = 2 picks '\'.
								Int32 characterFrame = (Int32)(Time.unscaledTime * 4.0f) % animation1.Length;
								symbol = animation1[characterFrame];
								break;
							case "SandboxState_NetworkDump":
								symbol = 'D';
								break;
							case "SandboxState_NetworkSynchronization":
								symbol = '_';
								break;
							case "SandboxState_NetworkDesynchronized":
							case "SandboxState_Rehost_Failed":
								symbol = 'X';
								break;
							case "SandboxState_Rehost_Synchronize":
							case "SandboxState_Rehost_ElectAuthority":
							case "SandboxState_Rehost_Finalize":
								symbol = 'H';
								break;
							case "SandboxState_WaitingForLocalPresentation":
								symbol = 'p';
								break;
							case "SandboxState_WaitingForRemotePresentations":
								symbol = 'P';
								break;
						}

						break;
					}
				}
			}

			// Each empire shown takes three characters, for example "[R][X][b]".
			this.stringBuilder.Append('[');
			this.stringBuilder.Append(symbol);
			this.stringBuilder.Append(']');
		}
	}
	#endregion
}
