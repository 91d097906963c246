// Stand-in for the game's interop type BattleResult.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleResult
	{
		public static Cyrotor.Mercury.Interop.BattleResult Defeat;

		public static Cyrotor.Mercury.Interop.BattleResult None;

		public static Cyrotor.Mercury.Interop.BattleResult Success;

		public static Cyrotor.Mercury.Interop.BattleResult Victory;

	}
}
