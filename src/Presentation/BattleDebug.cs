using System;

namespace Cyrotor.Mercury
{
	/// <summary>
	/// The battle cheats of a tester's build, and the health ratios that can replace the fights'
	/// outcome in the presentation. The switches are read from the registry (under
	/// Debug/Cheats/Battle/) the first time they are needed; a cheat set with saveInRegistry is
	/// written back there.
	/// </summary>
	public static class BattleDebug
	{
		private const string RegistryPath = "Debug/Cheats/Battle/";

		private static bool[] cheats;

		private static float attackerHealthRatio = 1f;

		private static float defenderHealthRatio = 1f;

		private static bool useHealthRatio;

		/// <summary>
		/// The share of its health that the attacker keeps when <see cref="UseHealthRatio"/> is on.
		/// </summary>
		public static float AttackerHealthRatio
		{
			get
			{
				BattleDebug.LoadIfNeeded();
				return BattleDebug.attackerHealthRatio;
			}

			set
			{
				BattleDebug.LoadIfNeeded();
				BattleDebug.attackerHealthRatio = value;
			}
		}

		/// <summary>
		/// The share of its health that the defender keeps when <see cref="UseHealthRatio"/> is on.
		/// </summary>
		public static float DefenderHealthRatio
		{
			get
			{
				BattleDebug.LoadIfNeeded();
				return BattleDebug.defenderHealthRatio;
			}

			set
			{
				BattleDebug.LoadIfNeeded();
				BattleDebug.defenderHealthRatio = value;
			}
		}

		/// <summary>
		/// True when the presentation shows the fights with the health ratios above.
		/// </summary>
		public static bool UseHealthRatio
		{
			get
			{
				BattleDebug.LoadIfNeeded();
				return BattleDebug.useHealthRatio;
			}

			set
			{
				BattleDebug.LoadIfNeeded();
				BattleDebug.useHealthRatio = value;
			}
		}

		public static bool GetCheat(BattleCheatType cheatType)
		{
			BattleDebug.LoadIfNeeded();
			int index = (int)cheatType;
			return index >= 0 && index < BattleDebug.cheats.Length && BattleDebug.cheats[index];
		}

		/// <summary>
		/// Turns a cheat on or off; with saveInRegistry, the choice is kept for the next runs.
		/// </summary>
		public static void SetCheat(BattleCheatType cheatType, bool value, bool saveInRegistry = false)
		{
			BattleDebug.LoadIfNeeded();
			int index = (int)cheatType;
			if (index < 0 || index >= BattleDebug.cheats.Length)
			{
				return;
			}

			BattleDebug.cheats[index] = value;
			if (saveInRegistry && Cyrotor.Framework.Application.Registry != null)
			{
				Cyrotor.Framework.Application.Registry.SetValue<bool>(BattleDebug.RegistryPath + cheatType.ToString(), value);
			}
		}

		public static bool IsAnyCheatEnabled()
		{
			BattleDebug.LoadIfNeeded();
			for (int index = 0; index < BattleDebug.cheats.Length; index++)
			{
				if (BattleDebug.cheats[index])
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Turns every cheat off for this run (the registry keeps its values).
		/// </summary>
		public static void DeactivateCheats()
		{
			BattleDebug.LoadIfNeeded();
			Array.Clear(BattleDebug.cheats, 0, BattleDebug.cheats.Length);
			BattleDebug.useHealthRatio = false;
		}

		private static void LoadIfNeeded()
		{
			if (BattleDebug.cheats != null)
			{
				return;
			}

			Array values = Enum.GetValues(typeof(BattleCheatType));
			BattleDebug.cheats = new bool[values.Length];
			if (Cyrotor.Framework.Application.Registry == null)
			{
				return;
			}

			foreach (BattleCheatType cheatType in values)
			{
				BattleDebug.cheats[(int)cheatType] = Cyrotor.Framework.Application.Registry.GetValue<bool>(BattleDebug.RegistryPath + cheatType.ToString(), false);
			}

			BattleDebug.attackerHealthRatio = Cyrotor.Framework.Application.Registry.GetValue<float>(BattleDebug.RegistryPath + "BattleDebugX", 1f);
			BattleDebug.defenderHealthRatio = Cyrotor.Framework.Application.Registry.GetValue<float>(BattleDebug.RegistryPath + "BattleDebugY", 1f);
			BattleDebug.useHealthRatio = Cyrotor.Framework.Application.Registry.GetValue<bool>(BattleDebug.RegistryPath + "BattleDebug", false);
		}
	}
}
