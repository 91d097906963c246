// Stand-in for the game's interop type DiplomaticReactionNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticReactionNotificationData
	{
		public Cyrotor.Mercury.Data.Simulation.DiplomaticAction DiplomaticAction;

		public int InitiatorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
