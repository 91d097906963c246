// Stand-in for the game's interop type OrderForceDistrictAffinity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceDistrictAffinity : Order
	{
		public object Affinity;

		public object DistrictDefinition;

		public object DistrictGUID;

		public object InitialAffinity;

	}
}
