// Stand-in for the game's interop type DiplomaticMoralInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticMoralInfo
	{
		public int DefaultMoral;

		public bool IsDefaultMoralActive;

		public int MaxMoral;

		public int Moral;

		public int MoralDelta;
	}
}
