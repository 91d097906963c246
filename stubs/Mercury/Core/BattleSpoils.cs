// Stand-in for the game's simulation type BattleSpoils.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury
{
	public partial struct BattleSpoils
	{
		public Cyrotor.FixedPoint Fame;

		public Cyrotor.FixedPoint Food;

		public Cyrotor.FixedPoint Influence;

		public Cyrotor.FixedPoint Money;

		public Cyrotor.FixedPoint Science;

		public bool HasAnySpoilsOfWar
		{
			get
			{
				return this.Fame != Cyrotor.FixedPoint.Zero || this.Food != Cyrotor.FixedPoint.Zero || this.Influence != Cyrotor.FixedPoint.Zero || this.Money != Cyrotor.FixedPoint.Zero || this.Science != Cyrotor.FixedPoint.Zero;
			}
		}
	}
}
