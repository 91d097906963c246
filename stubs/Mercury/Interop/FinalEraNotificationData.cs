// Stand-in for the game's interop type FinalEraNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FinalEraNotificationData
	{
		public int EmpireIndex;

		public Cyrotor.StaticString EndGameDefinition;
	}
}
