// Stand-in for the game's interop type CrisisInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CrisisInfo
	{
		public object CrisisStatus;

		public int LastEmpireToRefuse;

		public static object Status;
	}
}
