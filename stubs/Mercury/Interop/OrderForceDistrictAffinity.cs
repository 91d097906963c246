// Stand-in for the game's interop type OrderForceDistrictAffinity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceDistrictAffinity : Order
	{
		public Cyrotor.StaticString Affinity;

		public Cyrotor.StaticString DistrictDefinition;

		public ulong DistrictGUID;

		public Cyrotor.StaticString InitialAffinity;
	}
}
