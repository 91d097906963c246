// Stand-in for the game's interop type EntityStatusSummary.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EntityStatusSummary
	{
		public int Count;

		public object Data;

		public int VisibleCount;

	}
}
