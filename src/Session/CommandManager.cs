/*
 * Parses a chat line that begins with '/' into a command name and an argument string, looks the
 * name up among registered handlers, and returns the handler's Result. A Result renders as a
 * colored tag for Info or Error and as an empty string for None. Each command is stored under its
 * exact name and, when that differs, under a lowercase alias, so lookups can fall back to
 * lowercase while the Commands listing skips the aliases. DoBindServices must run before parsing:
 * it builds the tokenizer, waits for the localization and session services, publishes the manager
 * and registers the built-in commands.
 */
namespace Cyrotor.Mercury.Session
{
	using Cyrotor.Framework;
	using Cyrotor.Framework.DigitalDistribution;
	using Cyrotor.Framework.Localization;
	using Cyrotor.Framework.Session;
	using Cyrotor.Framework.Session.Chat;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;
	using UnityEngine;

	[Service(typeof(ICommandService))]
	[GameManager("Session", GameManager.Behavior.Service)]
	public class CommandManager : Manager, ICommandService, IService
	{
		public enum ReturnType
		{
			None = 0,
			Info = 1,
			Error = 2
		}

		public struct Result
		{
			public ReturnType ReturnType;

			public string Message;

			public Result(ReturnType returnType, string message)
			{
				ReturnType = returnType;
				Message = message;
			}

			/// <summary>
			/// Wraps Info messages in a fixed color tag and Error messages in a red tag built from
			/// Color.red; None and any other value yield an empty string and drop Message.
			/// </summary>
			public override string ToString()
			{
				switch (ReturnType)
				{
				case ReturnType.Info:
					return "<c=ede26c>" + Message + "</c>";
				case ReturnType.Error:
					return "<c=" + ColorUtility.ToHtmlStringRGB(Color.red) + ">" + Message + "</c>";
				default:
					return string.Empty;
				}
			}
		}

		private ISessionService sessionService;

		private ILocalizationService localizationService;

		/// <summary>
		/// Keyed by the exact command name, plus, for names with uppercase letters, a lowercase
		/// entry flagged Alias that shares the same Command and function.
		/// </summary>
		private Dictionary<string, CommandDescriptor> commands = new Dictionary<string, CommandDescriptor>();

		/// <summary>
		/// Stays null until DoBindServices runs, so line parsing needs binding to have happened
		/// first.
		/// </summary>
		private Regex parser;

		/// <summary>
		/// Lazily yields each registered command once by skipping the alias entries.
		/// </summary>
		public IEnumerable<Command> Commands
		{
			get
			{
				foreach (KeyValuePair<string, CommandDescriptor> command in commands)
				{
					CommandDescriptor value = command.Value;
					if (!value.Alias)
					{
						yield return value.Command;
					}
				}
			}
		}

		/// <summary>
		/// Returns false for empty input or for a line not starting with '/'. The first regex token
		/// is the name, and everything after the one separator character that follows it, with
		/// spaces trimmed, is the argument string: '/Whisper  Bob hi' gives '/Whisper' and 'Bob
		/// hi'.
		/// </summary>
		public bool Execute(string commandLine, out Result result)
		{
			if (string.IsNullOrEmpty(commandLine) || !commandLine.StartsWith("/"))
			{
				result = default(Result);
				return false;
			}
			string commandName = (from match in parser.Matches(commandLine).Cast<Match>()
				select match.Value into match
				select (match.Length < 2 || !match.StartsWith("\"") || !match.EndsWith("\"")) ? match : match.Substring(1, match.Length - 2)).First();
			string commandArgs = string.Empty;
			if (commandLine.Length > commandName.Length)
			{
				commandArgs = commandLine.Substring(commandName.Length + 1).Trim(' ');
			}
			if (string.IsNullOrEmpty(commandName))
			{
				result = default(Result);
				return false;
			}
			return Execute(commandName, commandArgs, out result);
		}

		/// <summary>
		/// Tries the exact name first, then its lowercase form, so '/WHISPER' reaches the
		/// '/whisper' alias of '/Whisper'. An all-lowercase miss returns true with a localized
		/// not-found error. A miss whose lowercase form also misses, or an empty name, returns
		/// false with a default Result.
		/// </summary>
		public bool Execute(string command, string args, out Result result)
		{
			if (!string.IsNullOrEmpty(command))
			{
				CommandDescriptor commandDescriptor = null;
				if (!commands.TryGetValue(command, out commandDescriptor))
				{
					string lowerCaseName = command.ToLowerInvariant();
					if (lowerCaseName != command)
					{
						commands.TryGetValue(lowerCaseName, out commandDescriptor);
					}
					else
					{
						result = new Result(ReturnType.Error, localizationService.Localize("%Command_NotFound"));
						return true;
					}
				}
				if (commandDescriptor != null)
				{
					result = commandDescriptor.Function(args);
					return true;
				}
			}
			result = default(Result);
			return false;
		}

		/// <summary>
		/// Rejects empty names, exact-name duplicates and null functions with a logged error and
		/// false. A name with uppercase letters also gets a lowercase alias entry, so '/Block' adds
		/// both '/Block' and '/block', while '/?' gets no alias.
		/// </summary>
		public bool RegisterCommand(Command command, Func<string, Result> function)
		{
			if (string.IsNullOrEmpty(command.Name))
			{
				Diagnostics.LogError("Wont register command with null or empty  name.");
				return false;
			}
			if (commands.ContainsKey(command.Name))
			{
				Diagnostics.LogError("Wont register command because there is already one having the same name (name: '{0}').", command.Name);
				return false;
			}
			if (function == null)
			{
				Diagnostics.LogError("Wont register command because action delegate is null.");
				return false;
			}
			commands.Add(command.Name, new CommandDescriptor(command, function));
			string lowerCaseName = command.Name.ToLowerInvariant();
			if (lowerCaseName != command.Name)
			{
				commands.Add(lowerCaseName, new CommandDescriptor(command, function, alias: true));
			}
			return true;
		}

		/// <summary>
		/// Removes the given key and its lowercase form, so pass the registered name: '/Block'
		/// removes both entries, while '/block' removes only the alias and leaves '/Block' listed.
		/// </summary>
		public void UnregisterCommand(string commandName)
		{
			commands.Remove(commandName);
			string lowerCaseName = commandName.ToLowerInvariant();
			if (lowerCaseName != commandName)
			{
				commands.Remove(lowerCaseName);
			}
		}

		/// <summary>
		/// The tokenizer matches either a double-quoted run or a run of non-whitespace. Both
		/// services are stored before the built-in commands are registered, because handlers and
		/// not-found errors call into them.
		/// </summary>
		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			parser = new Regex("\"[^\"]*\"|\\S+");
			yield return Services.DoWaitForBindService<ILocalizationService>();
			localizationService = Services.GetService<ILocalizationService>();
			yield return Services.DoWaitForBindService<ISessionService>();
			sessionService = Services.GetService<ISessionService>();
			Services.AddService<ICommandService>(this);
			RegisterCommand(new Command("/?", "%HelpCommand_Description"), Command_Help);
			RegisterCommand(new Command("/Whisper", "%WhisperCommand_Description"), Command_Whisper);
			RegisterCommand(new Command("/Block", "%BlockCommand_Description"), Command_Block);
			RegisterCommand(new Command("/Unblock", "%UnblockCommand_Description"), Command_Unblock);
		}

		/// <summary>
		/// With parameters, each string becomes a LocalizedStringParameter, passed to Localize in
		/// order; with none, the key is localized alone.
		/// </summary>
		private Result Format(ReturnType returnType, string localisationKey, params string[] parameters)
		{
			int parameterCount = parameters.Length;
			if (parameterCount > 0)
			{
				LocalizedStringParameter[] localizedParameters = new LocalizedStringParameter[parameterCount];
				for (int i = 0; i < parameterCount; i++)
				{
					localizedParameters[i] = new LocalizedStringParameter
					{
						StringValue = parameters[i]
					};
				}
				string message = localizationService.Localize(localisationKey, localizedParameters);
				return new Result(returnType, message);
			}
			string plainMessage = localizationService.Localize(localisationKey);
			return new Result(returnType, plainMessage);
		}

		/// <summary>
		/// Treats the whole argument string as one user name and compares it exactly with each
		/// member's data. The first match is blacklisted by its credentials unless it is already
		/// listed; if no member matches, a not-found error is returned.
		/// </summary>
		private Result Command_Block(string commandLineArgs)
		{
			string targetPlayer = commandLineArgs;
			IDigitalDistributionService service = Services.GetService<IDigitalDistributionService>();
			Session session = sessionService.Session as Session;
			foreach (Member member in session.Members)
			{
				if (session.TryGetMemberData(member.NetworkIdentifier, out MemberData data) && data.UserName == targetPlayer)
				{
					UserCredentials userCredentials = member.UserCredentials;
					if (!service.BlackList.Contains(userCredentials))
					{
						service.BlackList.Add(userCredentials);
						return Format(ReturnType.Info, "%BlockCommand_Success", targetPlayer);
					}
					return Format(ReturnType.Error, "%BlockCommand_PlayerAlreadyBlocked", targetPlayer);
				}
			}
			return Format(ReturnType.Error, "%Command_PlayerNotFound", targetPlayer);
		}

		/// <summary>
		/// Builds one line per non-alias command, sorted by name, each with its localized help
		/// text, and joins the lines with newlines.
		/// </summary>
		private Result Command_Help(string commandLineArgs)
		{
			string[] value = (from selector in Commands.OrderBy((Command selector) => selector.Name)
				select $"Command: {selector.Name}, {localizationService.Localize(selector.Help)}").ToArray();
			return new Result(ReturnType.Info, string.Join("\n", value));
		}

		/// <summary>
		/// Works like Command_Block but removes the matching member's credentials, or reports that
		/// the member was not blocked or not found.
		/// </summary>
		private Result Command_Unblock(string commandLineArgs)
		{
			string targetPlayer = commandLineArgs;
			IDigitalDistributionService service = Services.GetService<IDigitalDistributionService>();
			Session session = sessionService.Session as Session;
			foreach (Member member in session.Members)
			{
				if (session.TryGetMemberData(member.NetworkIdentifier, out MemberData data) && data.UserName == targetPlayer)
				{
					UserCredentials userCredentials = member.UserCredentials;
					if (service.BlackList.Contains(userCredentials))
					{
						service.BlackList.Remove(userCredentials);
						return Format(ReturnType.Info, "%UnblockCommand_Success", targetPlayer);
					}
					return Format(ReturnType.Error, "%UnblockCommand_PlayerNotBlocked", targetPlayer);
				}
			}
			return Format(ReturnType.Error, "%Command_PlayerNotFound", targetPlayer);
		}

		/// <summary>
		/// Picks the first member, in Members order, whose user name is a prefix of the trimmed
		/// text; with members 'Bob' and 'Bobby', the text 'Bobby hi' goes to whichever of them is
		/// enumerated first. The rest of the text, trimmed, is formatted and posted with a
		/// '/w/&lt;network id&gt;/' prefix.
		/// </summary>
		private Result Command_Whisper(string commandLineArgs)
		{
			string whisperText = commandLineArgs.TrimStart(Array.Empty<char>());
			Session session = sessionService.Session as Session;
			foreach (Member member in session.Members)
			{
				if (!session.TryGetMemberData(member.NetworkIdentifier, out MemberData data) || !whisperText.StartsWith(data.UserName))
				{
					continue;
				}
				if (member == sessionService.Session.LocalMember)
				{
					return Format(ReturnType.Error, "%WhisperCommand_CantSelfWhisper", new string[0]);
				}
				session.FormatMessage(whisperText.Substring(data.UserName.Length).TrimStart(Array.Empty<char>()), out string messageBody);
				sessionService.Session.Chat.PostMessage("/w/" + member.NetworkIdentifier.ToString() + "/" + messageBody, ChatMessageFlags.None);
				// ReturnType.None makes the Result render as empty, so a successful whisper shows
				// no confirmation.
				return Format(ReturnType.None, string.Empty, new string[0]);
			}
			return Format(ReturnType.Error, "%Command_WhisperRecipientNotFound", new string[0]);
		}
	}
}
