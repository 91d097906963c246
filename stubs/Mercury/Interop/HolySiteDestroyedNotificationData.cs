// Stand-in for the game's interop type HolySiteDestroyedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct HolySiteDestroyedNotificationData
	{
		public Cyrotor.Mercury.Interop.DistrictDestructionSource DamageSource;

		public int DestroyerEmpireIndex;

		public Cyrotor.StaticString HolySiteName;

		public int TileIndex;
	}
}
