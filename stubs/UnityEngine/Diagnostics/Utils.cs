// Stand-in for the engine's Diagnostics.Utils: a forced crash is only logged.
namespace UnityEngine.Diagnostics
{
	public static class Utils
	{
		public static void ForceCrash(ForcedCrashCategory crashCategory)
		{
			Debug.LogError("ForceCrash(" + crashCategory + ") requested.");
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
