// Stand-in for the game's AI preferences: settings the client writes and reads back.
namespace Cyrotor.Mercury.AI
{
	public static class Preferences
	{
		public static ControlledByHumanBinding ControlledByHumanBindingAfterStartup;

		public static EmpireReadyOrderPolicy EmpireReadyOrderPolicy;

		public static bool PreventRetreat { get; private set; }

		public static bool PreventAutoResolve { get; private set; }

		public static void SetPreventRetreatUnserialized(bool value)
		{
			Preferences.PreventRetreat = value;
		}

		public static void SetPreventAutoResolveUnserialized(bool value)
		{
			Preferences.PreventAutoResolve = value;
		}

		public static long NumberOfTicksBeforeSendEmpireReadyOrder;
	}
}
