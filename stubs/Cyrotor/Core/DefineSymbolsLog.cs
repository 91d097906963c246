// Stand-in for the framework's log of compilation symbols.
namespace Cyrotor
{
	public static class DefineSymbolsLog
	{
		public static void LogAllDefineSymbols()
		{
		}
	}
}
