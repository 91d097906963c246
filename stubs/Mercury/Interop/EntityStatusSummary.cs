// Stand-in for the game's interop type EntityStatusSummary.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EntityStatusSummary
	{
		public void CopyTo(ref object arg0)
		{
		}

		public int Count;

		public object Data;

		public int VisibleCount;

	}
}
