// Stand-in for the game's interop type DiplomaticMoralInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticMoralInfo
	{
		public object DefaultMoral;

		public bool IsDefaultMoralActive;

		public object MaxMoral;

		public int Moral;

		public int MoralDelta;

	}
}
