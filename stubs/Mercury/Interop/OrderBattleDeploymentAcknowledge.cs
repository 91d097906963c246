// Stand-in for the game's interop type OrderBattleDeploymentAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleDeploymentAcknowledge : Order
	{
		public int EmpireIndex;
	}
}
