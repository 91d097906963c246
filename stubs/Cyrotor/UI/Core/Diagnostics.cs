// Stand-in for the maker's UI diagnostics (to the console).
using System;

namespace Cyrotor.UI
{
	public static class Diagnostics
	{
		public static void Log(string format, params object[] args)
		{
			Console.WriteLine(Diagnostics.Format(format, args));
		}

		public static void LogWarning(string format, params object[] args)
		{
			Console.WriteLine("Warning: " + Diagnostics.Format(format, args));
		}

		public static void LogError(string format, params object[] args)
		{
			Console.Error.WriteLine("Error: " + Diagnostics.Format(format, args));
		}

		public static void LogException(Exception exception, int depth)
		{
			Diagnostics.LogException(exception);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine(exception);
		}

		public static void Assert(bool condition, string format, params object[] args)
		{
			if (!condition)
			{
				Diagnostics.LogError(format, args);
			}
		}

		private static string Format(string format, object[] args)
		{
			if (format == null)
			{
				return string.Empty;
			}

			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}
	}
}
