// Stand-in for the game's interop type OrderChangeBiases.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeBiases : Order
	{
		public Cyrotor.Mercury.Data.AI.Bias Biases;
	}
}
