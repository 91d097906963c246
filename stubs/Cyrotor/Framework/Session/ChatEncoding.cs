// Stand-in for the framework's chat protocol encoding: "/protocol/argument/argument...".
using System;
using System.Globalization;

namespace Cyrotor.Framework.Session
{
	public static class ChatEncoding
	{
		public const char Separator = '/';

		public static string Encode(string protocolName, object[] arguments)
		{
			var builder = new System.Text.StringBuilder();
			builder.Append(ChatEncoding.Separator).Append(protocolName);
			if (arguments != null)
			{
				foreach (object argument in arguments)
				{
					builder.Append(ChatEncoding.Separator).Append(Convert.ToString(argument, CultureInfo.InvariantCulture));
				}
			}
			return builder.ToString();
		}

		public static bool TryDecode(string message, out string protocolName, out string[] arguments)
		{
			protocolName = null;
			arguments = null;
			if (string.IsNullOrEmpty(message) || message[0] != ChatEncoding.Separator)
			{
				return false;
			}
			string[] parts = message.Substring(1).Split(ChatEncoding.Separator);
			protocolName = parts[0];
			arguments = new string[parts.Length - 1];
			Array.Copy(parts, 1, arguments, 0, arguments.Length);
			return true;
		}

		public static bool InvalidNumberOfArguments(string protocolName, string[] arguments, int expected)
		{
			Diagnostics.LogWarning("Chat protocol '{0}' expects {1} argument(s) but received {2}.", protocolName, expected, arguments != null ? arguments.Length : 0);
			return false;
		}

		public static bool InvalidArgumentType<T>(string protocolName, string[] arguments, int index, T value)
		{
			Diagnostics.LogWarning("Chat protocol '{0}' has an invalid argument #{1} for type '{2}'.", protocolName, index, typeof(T).Name);
			return false;
		}

		public static bool InvalidNullOrEmptyString(string protocolName, string[] arguments, int index)
		{
			Diagnostics.LogWarning("Chat protocol '{0}' has an empty argument #{1}.", protocolName, index);
			return false;
		}
	}
}
