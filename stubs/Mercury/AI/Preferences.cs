// Stand-in for the game AI's preferences; they hold what is set.
namespace Cyrotor.Mercury.AI
{
	public static class Preferences
	{
		public static EmpireReadyOrderPolicy EmpireReadyOrderPolicy { get; set; }

		public static ControlledByHumanBinding ControlledByHumanBindingAfterStartup { get; set; }

		public static long NumberOfTicksBeforeSendEmpireReadyOrder { get; set; }

		public static long NumberOfTicksBeforeBattleUnitOrder { get; set; }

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
	}
}
