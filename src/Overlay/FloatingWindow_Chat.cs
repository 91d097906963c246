/*
 * Shows a chat panel with a fixed-height text area of received messages above an input field.
 * Services are looked up inside the draw callback, during a Repaint event. Once the session
 * service is found, the window subscribes to session changes and binds to the current session's
 * chat. Received messages are parsed, with whispers handled here and all others by the session,
 * then appended to a history buffer that is cut down to a maximum line count. Pressing Return in
 * the input either runs the text as a command or formats it and posts it as chat.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cyrotor.Mercury.Overlay
{
	using Data.Simulation;
	using Framework;
	using Framework.Networking;
	using Framework.Overlay;
	using Framework.Session;
	using Framework.Session.Chat;
	using Session;
	using System.Text.RegularExpressions;
	using UnityEngine;

	public class FloatingWindow_Chat : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		#region GUI
		private class GUIStyles
		{
			#region Public
			public readonly int MaximumNumberOfLines;
			public GUIStyle TextArea;
			#endregion

			public GUIStyles()
			{
				TextArea = new GUIStyle(GUI.skin.textArea)
				{
					alignment = TextAnchor.LowerLeft,
					richText = true
				};

				// Works out how many label lines fit in the 96 px text area at a width of 100,
				// drops the fraction, then doubles it. For example, a 20 px line gives 96/20 =
				// 4.8, which becomes 4, so 8 lines are kept.
				MaximumNumberOfLines = (int)(96f / GUI.skin.label.CalcHeight(new GUIContent("."), 100f)) * 2;
			}
		}
		#endregion

		#region FloatingWindow
		protected override void Awake()
		{
			base.Awake();

			// AppenLine and Bind call Clear and Append on history without a null check, so it must
			// be created here before either can run.
			this.history = new StringBuilder();
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUI.enabled = true;

			// Built lazily here because the GUIStyles constructor reads GUI.skin, which Unity only
			// allows from inside OnGUI calls.
			if (this.guiStyles == null)
			{
				this.guiStyles = new GUIStyles();
			}

			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
			{
				if (this.sessionService == null || this.commandService == null)
				{
					GUI.enabled = true;
					// The lookup runs only during a Repaint event, and it is retried on each
					// Repaint until both services are non-null.
					if (Event.current.type == EventType.Repaint)
					{
						this.sessionService = Services.GetService<ISessionService>();
						this.commandService = Services.GetService<ICommandService>();

						if (this.sessionService != null)
						{
							this.sessionService.SessionChange += this.SessionService_SessionChange;

							if (this.sessionService.Session != null)
							{
								// SessionChange only reports later changes, so a session that
								// already exists is bound to directly.
								this.Bind(this.sessionService.Session);
							}
						}
					}
				}

				GUILayout.TextArea(this.history?.ToString() ?? "<empty>", this.guiStyles.TextArea, GUILayout.ExpandWidth(true), GUILayout.Height(96f));

				GUI.SetNextControlName("chat-input");
				// Whenever GUI.enabled is false at this point, the field shows the placeholder,
				// and the returned text replaces input.
				this.input = GUILayout.TextField(GUI.enabled == true ? this.input : "Waiting for session...", GUILayout.ExpandWidth(true));

				// Matches the release of Return only while the named input field has focus; input
				// is cleared on every such release, even when nothing was sent.
				if (Event.current.type == EventType.KeyUp
				&& Event.current.keyCode == KeyCode.Return
				&& GUI.GetNameOfFocusedControl() == "chat-input")
				{
					if (string.IsNullOrEmpty(this.input) == false
					&& this.sessionService != null
					&& this.sessionService.Session != null)
					{
						// A true result means the text was taken as a command. A result whose
						// ReturnType is None posts nothing, and any other result is posted with
						// the CommandResult and Private flags.
						if (this.commandService.Execute(this.input, out CommandManager.Result commandResult) == true)
						{
							if (commandResult.ReturnType != CommandManager.ReturnType.None)
							{
								this.sessionService.Session.Chat.PostMessage(commandResult.ToString(), ChatMessageFlags.CommandResult | ChatMessageFlags.Private);
							}
						}
						else
						{
							this.session.FormatMessage(this.input, out string output);
							this.sessionService.Session.Chat.PostMessage(output);
						}
					}

					this.input = null;
				}
			}
			GUILayout.EndVertical();
		}

		private void AppenLine(string line)
		{
			// Drops null and empty lines, which includes the null that ParseWhisper returns for
			// whispers between other members.
			if (string.IsNullOrEmpty(line) == true)
			{
				return;
			}

			// The history is rebuilt from its text by splitting on '\n', adding the new line and
			// removing from the front. For example, with a maximum of 8 and 8 stored lines, adding
			// one gives 9, and the oldest is removed to get back to 8. An empty history splits
			// into one empty string, which stays as the first line until it is trimmed.
			List<string> messages = this.history?.ToString()?.Split('\n')?.ToList() ?? new List<string>();
			messages.Add(line);
			while (messages.Count > this.guiStyles.MaximumNumberOfLines)
			{
				messages.RemoveAt(0);
			}

			this.history.Clear();
			this.history.Append(string.Join("\n", messages));
		}

		private void Bind(Framework.Session.Session session)
		{
			// Passing the session that is already bound changes nothing and keeps the history.
			if (session != this.session)
			{
				if (this.session != null)
				{
					this.session.Chat.ChatMessageReceived -= this.Chat_ChatMessageReceived;
				}

				this.session = session as Mercury.Session.Session;
				// Removing the handler before adding it means the handler is attached only once,
				// even if it was already attached.
				this.session.Chat.ChatMessageReceived -= this.Chat_ChatMessageReceived;
				this.session.Chat.ChatMessageReceived += this.Chat_ChatMessageReceived;

				this.history.Clear();
			}
		}

		private void Chat_ChatMessageReceived(NetworkIdentifier networkIdentifier, ChatMessageFlags chatMessageFlags, string message)
		{
			this.ParseMessage(networkIdentifier, chatMessageFlags, message, out string line);
			this.AppenLine(line);
		}

		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			// Creation, Join and Leave rebind to the session in the event. Closing and Closed
			// detach the handler and forget the session without clearing the history. Destroy and
			// Destroyed are ignored.
			switch (e.SessionChangeAction)
			{
				case SessionChangeAction.Creation:
				case SessionChangeAction.Join:
				case SessionChangeAction.Leave:
					this.Bind(e.Session);
					break;

				case SessionChangeAction.Closing:
				case SessionChangeAction.Closed:
					if (this.session != null)
					{
						this.session.Chat.ChatMessageReceived -= this.Chat_ChatMessageReceived;
						this.session = null;
					}
					break;

				case SessionChangeAction.Destroy:
				case SessionChangeAction.Destroyed:
					break;
			}
		}

		private void ParseMessage(NetworkIdentifier networkIdentifier, ChatMessageFlags chatMessageFlags, string message, out string output)
		{
			this.stringBuilder.Clear();
			output = message;

			// Messages starting with "/w/" in any letter case are treated as whispers.
			if (message.StartsWith("/w/", System.StringComparison.InvariantCultureIgnoreCase) == true)
			{
				output = this.ParseWhisper(networkIdentifier, message);
			}
			else
			{
				this.session.ParseMessage(networkIdentifier, chatMessageFlags, message, out output);
			}
		}

		private string ParseWhisper(NetworkIdentifier sender, string message)
		{
			// The expected form is "/w/<destination>/<content>". For example, "/w/abc/hi" splits
			// into "", "w", "abc" and "hi". Only args[3] is shown, so any text after a further '/'
			// is left out. A whisper that neither comes from nor goes to the local member returns
			// null.
			string[] args = message.Split('/');
			NetworkIdentifier destination = default;
			if (args.Length >= 4 && NetworkIdentifier.TryParse(args[2], ref destination) == true)
			{
				string content = args[3];

				if (sender == this.session.LocalMember.NetworkIdentifier)
				{
					return $"to [@{destination}] : {content}";
				}

				if (destination == this.session.LocalMember.NetworkIdentifier)
				{
					return $"from [@{sender}] : {content}";
				}
			}

			return null;
		}

		private StringBuilder stringBuilder = new StringBuilder();
		#endregion

		private GUIStyles guiStyles;

		private ISessionService sessionService;
		private ICommandService commandService;
		private string input;
		private Mercury.Session.Session session;
		private StringBuilder history;

		private static Regex mentionRegex = new Regex("@\\w+");
	}
}
