namespace Cyrotor.Mercury
{
	internal static class DefineSymbols
	{
		/// <summary>
		/// Every flag is reported as the literal text "false".
		/// </summary>
		public static string ExportSymbol()
		{
			string text = "false";
			string text2 = "false";
			string text3 = "false";
			string text4 = "false";
			string text5 = "false";
			return $"ASSERT = {text}, ENABLE_LOG = {text2}, DEBUG = {text3}, ENABLE_PROFILER = {text4}, ENABLE_TRACE = {text5}";
		}
	}
}
