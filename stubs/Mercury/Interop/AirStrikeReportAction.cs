// Stand-in for the game's interop type AirStrikeReportAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AirStrikeReportAction
	{
		public Cyrotor.Mercury.Interop.AirStrikeReportEntityInfo[] AirStrikeEntityInfo;

		public int AirStrikeTileIndex;

		public Cyrotor.Hexagon.Direction Direction;

		public int EmpireIndex;

		public int MainEntityGUID;

		public object Print()
		{
			return default(object);
		}

		public Cyrotor.Mercury.Interop.BattleGroupRoleType Role;

		public Cyrotor.Mercury.Data.World.AirStrikeReportActionTypes Type;
	}
}
