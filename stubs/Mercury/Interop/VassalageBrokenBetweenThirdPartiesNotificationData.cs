// Stand-in for the game's interop type VassalageBrokenBetweenThirdPartiesNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct VassalageBrokenBetweenThirdPartiesNotificationData
	{
		public int LiegeEmpireIndex;

		public int VassalEmpireIndex;
	}
}
