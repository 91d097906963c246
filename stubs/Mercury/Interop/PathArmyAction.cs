// Stand-in for the game's interop type PathArmyAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PathArmyAction
	{
		public static object AdvancedCityDeployCursor;

		public static Cyrotor.Mercury.Interop.PathArmyAction AirportStrike;

		public static Cyrotor.Mercury.Interop.PathArmyAction Attack;

		public static object CutForest;

		public static Cyrotor.Mercury.Interop.PathArmyAction EmpireAttack;

		public static Cyrotor.Mercury.Interop.PathArmyAction Flags_Camp;

		public static Cyrotor.Mercury.Interop.PathArmyAction Flags_Settle;

		public static Cyrotor.Mercury.Interop.PathArmyAction Flags_SettleOrForceConnect;

		public static Cyrotor.Mercury.Interop.PathArmyAction Fly;

		public static object JoinBattle;

		public static Cyrotor.Mercury.Interop.PathArmyAction Move;

		public static Cyrotor.Mercury.Interop.PathArmyAction None;

		public static object Ransack;

		public static object SettleCampCursor;

		public static object SettleCityCursor;

		public static Cyrotor.Mercury.Interop.PathArmyAction Siege;

		public static object StealTerritory;

		public static object TransferUnit;

		public static Cyrotor.Mercury.Interop.PathArmyAction Unavailable;

	}
}
