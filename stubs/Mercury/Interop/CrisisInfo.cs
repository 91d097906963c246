// Stand-in for the game's interop type CrisisInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CrisisInfo
	{
		public Cyrotor.Mercury.Interop.CrisisInfo.Status CrisisStatus;

		public int LastEmpireToRefuse;

		public enum Status
		{
			None = 0,
			LostCasusBelli = 1,
			RefusedByOther = 2,
		}
	}
}
