using System;

namespace Cyrotor.Mercury
{
	/// <summary>
	/// The air strike cheats of a tester's build; they are off when the game starts.
	/// </summary>
	public static class AirStrikeDebug
	{
		private static readonly bool[] cheats = new bool[Enum.GetValues(typeof(AirStrikeCheatType)).Length];

		public static bool GetCheat(AirStrikeCheatType cheatType)
		{
			int index = (int)cheatType;
			return index > 0 && index < AirStrikeDebug.cheats.Length && AirStrikeDebug.cheats[index];
		}

		/// <summary>
		/// Turns a cheat on or off. None cannot be set.
		/// </summary>
		public static void SetCheat(AirStrikeCheatType cheatType, bool value)
		{
			int index = (int)cheatType;
			if (index > 0 && index < AirStrikeDebug.cheats.Length)
			{
				AirStrikeDebug.cheats[index] = value;
			}
		}

		public static bool IsAnyCheatEnabled()
		{
			for (int index = 0; index < AirStrikeDebug.cheats.Length; index++)
			{
				if (AirStrikeDebug.cheats[index])
				{
					return true;
				}
			}

			return false;
		}

		public static void DeactivateCheats()
		{
			Array.Clear(AirStrikeDebug.cheats, 0, AirStrikeDebug.cheats.Length);
		}
	}
}
