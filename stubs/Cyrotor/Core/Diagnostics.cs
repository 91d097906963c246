// Stand-in for the framework's diagnostics, written to the console.
using System;

namespace Cyrotor
{
	public static class Diagnostics
	{
		public static event Action<LogMessage> MessageLogged;

		public static class LogLevelColor
		{
			public static readonly UnityEngine.Color Debug = new UnityEngine.Color(0.6f, 0.6f, 0.6f, 1f);

			public static readonly UnityEngine.Color Info = new UnityEngine.Color(1f, 1f, 1f, 1f);

			public static readonly UnityEngine.Color Warning = new UnityEngine.Color(1f, 0.8f, 0f, 1f);

			public static readonly UnityEngine.Color Error = new UnityEngine.Color(1f, 0.3f, 0.3f, 1f);

			public static readonly UnityEngine.Color Critical = new UnityEngine.Color(1f, 0f, 1f, 1f);
		}

		public static void Log(string format, params object[] args)
		{
			Diagnostics.Write(LogLevel.Info, Diagnostics.Format(format, args), null);
		}

		public static void Log(object message)
		{
			Diagnostics.Write(LogLevel.Info, message?.ToString(), null);
		}

		public static void LogIf(bool condition, string format, params object[] args)
		{
			if (condition)
			{
				Diagnostics.Log(format, args);
			}
		}

		public static void LogWarning(string format, params object[] args)
		{
			Diagnostics.Write(LogLevel.Warning, Diagnostics.Format(format, args), null);
		}

		public static void LogWarning(object message)
		{
			Diagnostics.Write(LogLevel.Warning, message?.ToString(), null);
		}

		public static void LogWarning(ulong channel, string format, params object[] args)
		{
			Diagnostics.Write(LogLevel.Warning, Diagnostics.Format(format, args), null);
		}

		public static void LogError(string format, params object[] args)
		{
			Diagnostics.Write(LogLevel.Error, Diagnostics.Format(format, args), null);
		}

		public static void LogError(object message)
		{
			Diagnostics.Write(LogLevel.Error, message?.ToString(), null);
		}

		public static void LogError(ulong channel, string format, params object[] args)
		{
			Diagnostics.Write(LogLevel.Error, Diagnostics.Format(format, args), null);
		}

		public static void LogException(Exception exception)
		{
			Diagnostics.Write(LogLevel.Critical, exception?.ToString(), exception);
		}

		public static void LogException(Exception exception, int depth)
		{
			Diagnostics.LogException(exception);
		}

		public static void LogException(Exception exception, LogOptions options)
		{
			Diagnostics.LogException(exception);
		}

		public static void LogException(Exception exception, string format, params object[] args)
		{
			Diagnostics.Write(LogLevel.Critical, Diagnostics.Format(format, args) + Environment.NewLine + exception, exception);
		}

		private static string Format(string format, object[] args)
		{
			if (format == null)
			{
				return string.Empty;
			}
			if (args == null || args.Length == 0)
			{
				return format;
			}
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				return format;
			}
		}

		private static void Write(LogLevel level, string text, Exception exception)
		{
			var message = new LogMessage(level, text ?? string.Empty, exception);
			if (level >= LogLevel.Error)
			{
				Console.Error.WriteLine("[" + level + "] " + message.Message);
			}
			else
			{
				Console.WriteLine("[" + level + "] " + message.Message);
			}
			Diagnostics.MessageLogged?.Invoke(message);
		}
	}
}
