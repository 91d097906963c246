// Stand-in for the game's interop type WarDeclaredNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct WarDeclaredNotificationData
	{
		public Cyrotor.FixedPoint EmpireMoral;

		public int OtherEmpireIndex;

		public Cyrotor.FixedPoint OtherEmpireMoral;
	}
}
