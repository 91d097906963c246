// Stand-in for the engine's Diagnostics.Utils: a forced crash ends the process as a crash does.
namespace UnityEngine.Diagnostics
{
	public static class Utils
	{
		public static void ForceCrash(ForcedCrashCategory crashCategory)
		{
			System.Environment.FailFast("ForceCrash(" + crashCategory + ")");
		}
	}

	public enum ForcedCrashCategory
	{
		AccessViolation = 0,
		FatalError = 1,
		Abort = 2,
		PureVirtualFunction = 3
	}
}
