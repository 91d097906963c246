// Stand-in for the game's interop type TreatyUpdateInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TreatyUpdateInfo
	{
		public Cyrotor.Mercury.Interop.Agreements AgreementsUpdate;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticStateType StateTypeUpdate;
	}
}
