/*
 * Builds a one-line summary of five diagnostic flags, and every flag is hard-coded to "false", so
 * the returned string never varies.
 */
namespace Cyrotor.Mercury
{
	internal static class DefineSymbols
	{
		public static string ExportSymbol()
		{
			string assertEnabled = "false";
			string logEnabled = "false";
			string debugEnabled = "false";
			string profilerEnabled = "false";
			string traceEnabled = "false";
			return $"ASSERT = {assertEnabled}, ENABLE_LOG = {logEnabled}, DEBUG = {debugEnabled}, ENABLE_PROFILER = {profilerEnabled}, ENABLE_TRACE = {traceEnabled}";
		}
	}
}
