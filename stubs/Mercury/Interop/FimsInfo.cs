// Stand-in for the game's interop type FimsInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FimsInfo
	{
		public void Add(ref Cyrotor.Mercury.Interop.FimsInfo other)
		{
			this.Faith = this.Faith + other.Faith;
			this.Food = this.Food + other.Food;
			this.Industry = this.Industry + other.Industry;
			this.Influence = this.Influence + other.Influence;
			this.Money = this.Money + other.Money;
			this.PublicOrder = this.PublicOrder + other.PublicOrder;
			this.Science = this.Science + other.Science;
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

		public Cyrotor.FixedPoint GetTotalFims()
		{
			return this.Food + this.Industry + this.Money + this.Science + this.Influence;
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
