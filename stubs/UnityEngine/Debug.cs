// Stand-in for the engine's Debug.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public class Debug
	{
		private static readonly object consoleLock = new object();

		/// <summary>
		/// Always true here; in Unity only the editor and development builds report true.
		/// </summary>
		public static bool isDebugBuild => true;
		public static bool developerConsoleVisible { get; set; }

		internal static void Write(LogType type, string message, string stackTrace)
		{
			lock (consoleLock)
			{
				if (type == LogType.Log)
				{
					Console.Out.WriteLine(message);
				}
				else
				{
					Console.Error.WriteLine(type + ": " + message);
					if (!string.IsNullOrEmpty(stackTrace) && type == LogType.Exception)
					{
						Console.Error.WriteLine(stackTrace);
					}
				}
			}
			Application.RaiseLogMessage(message, stackTrace ?? string.Empty, type);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(LogType.Log, Text(message), null);
		}

		/// <summary>
		/// The context object is ignored here; Unity uses it to highlight that object when the
		/// message is clicked in the console.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write(LogType.Log, Text(message), null);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args), null);
		}

		public static void LogFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args), null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message), null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, Text(message), null);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args), null);
		}

		public static void LogWarningFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args), null);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message), null);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, Text(message), null);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args), null);
		}

		public static void LogErrorFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args), null);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void LogAssertion(object message)
		{
			Write(LogType.Assert, Text(message), null);
		}

		public static void LogAssertion(object message, Object context)
		{
			Write(LogType.Assert, Text(message), null);
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", null);
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, Text(message), null);
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Write(LogType.Assert, message, null);
			}
		}

		[Conditional("UNITY_ASSERTIONS")]
		public static void Assert(bool condition, object message, Object context)
		{
			if (!condition)
			{
				Write(LogType.Assert, Text(message), null);
			}
		}

		/// <summary>
		/// The DrawLine and DrawRay overloads draw nothing here; Unity draws these lines in the
		/// Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}

		/// <summary>
		/// Does nothing here; in Unity it pauses the Editor.
		/// </summary>
		public static void Break()
		{
		}

		public static void ClearDeveloperConsole()
		{
		}
	}
}
