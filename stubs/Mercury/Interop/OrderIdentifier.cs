// Stand-in for the game's interop type OrderIdentifier.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderIdentifier
	{
		public static object BattleAttack;

		public static object BattleMove;

		public static object BattleMoveAndAttack;

	}
}
