// Stand-in for the game's interop type ArtificialWonderDestroyedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArtificialWonderDestroyedNotificationData
	{
		public int ArtificialWonderIndex;

		public Cyrotor.Mercury.Interop.DistrictDestructionSource DamageSource;

		public int DestroyerEmpireIndex;
	}
}
