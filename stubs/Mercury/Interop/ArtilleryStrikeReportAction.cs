// Stand-in for the game's interop type ArtilleryStrikeReportAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArtilleryStrikeReportAction
	{
		public Cyrotor.Mercury.Interop.ArtilleryStrikeReportEntityInfo[] ArtilleryStrikeEntityInfo;

		public Cyrotor.Mercury.Data.World.ArtilleryStrikeReportActionTypes Type;
	}
}
