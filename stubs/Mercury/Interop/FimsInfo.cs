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

		public Cyrotor.FixedPoint Faith;

		public void Filter(object arg0)
		{
		}

		public void FilterGains()
		{
		}

		public Cyrotor.FixedPoint Food;

		public object GetTotalFims()
		{
			return default(object);
		}

		public Cyrotor.FixedPoint Industry;

		public Cyrotor.FixedPoint Influence;

		public bool IsEmpty;

		public Cyrotor.FixedPoint Money;

		public Cyrotor.FixedPoint PublicOrder;

		public Cyrotor.FixedPoint Science;

		public void Subtract(ref Cyrotor.Mercury.Interop.FimsInfo arg0)
		{
		}
	}
}
