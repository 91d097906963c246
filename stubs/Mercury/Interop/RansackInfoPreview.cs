// Stand-in for the game's interop type RansackInfoPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RansackInfoPreview
	{
		public int ArmyEmpireIndex;

		public Cyrotor.StaticString DistrictDefinitionName;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags FailureFlags;

		public int InitialDuration;

		public int TargetEmpireIndex;

		public int TileIndex;
	}
}
