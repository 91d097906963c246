// Stand-in for the game's interop type FimsInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FimsInfo
	{
		public void Add(ref object arg0)
		{
		}

		public void Clear()
		{
		}

		public int CountFimsType()
		{
			return default(int);
		}

		public Cyrotor.Mercury.FixedPoint Faith;

		public void Filter(object arg0)
		{
		}

		public void FilterGains()
		{
		}

		public Cyrotor.Mercury.FixedPoint Food;

		public Cyrotor.Mercury.FixedPoint Industry;

		public Cyrotor.Mercury.FixedPoint Influence;

		public bool IsEmpty;

		public Cyrotor.Mercury.FixedPoint Money;

		public Cyrotor.Mercury.FixedPoint PublicOrder;

		public Cyrotor.Mercury.FixedPoint Science;

		public void Subtract(ref Cyrotor.Mercury.Interop.FimsInfo arg0)
		{
		}

	}
}
