// Stand-in for the maker's budgeted asynchronous loader of UI behaviours.
namespace Cyrotor.UI
{
	public static class UIBehaviourAsynchronousLoader
	{
		public static bool HighPriority { get; private set; }

		public static float CurrentBudget { get; set; } = 1f;

		public static void SetHighPriority(bool highPriority)
		{
			HighPriority = highPriority;
		}
	}
}
