// Stand-in for the game's ListOfStruct: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury
{
	public partial class ListOfStruct<T>
	{
		public void CopyTo(Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.BattleReportUnitInfo> arg0)
		{
		}

		public void Insert(int arg0, ref Cyrotor.Mercury.Interop.PingInfo arg1)
		{
		}

		public void Resize(int arg0)
		{
		}

		public void Sort(System.Func<Cyrotor.Mercury.Interop.UnitInfo, Cyrotor.Mercury.Interop.UnitInfo, int> arg0)
		{
		}
	}
}
