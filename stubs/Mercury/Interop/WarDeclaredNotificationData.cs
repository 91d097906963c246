// Stand-in for the game's interop type WarDeclaredNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WarDeclaredNotificationData
	{
		public object EmpireMoral;

		public object OtherEmpireIndex;

		public object OtherEmpireMoral;

	}
}
