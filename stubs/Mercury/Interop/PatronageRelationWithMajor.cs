// Stand-in for the game's interop type PatronageRelationWithMajor.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PatronageRelationWithMajor
	{
		public int GaugeLevel;

		public Cyrotor.FixedPoint PatronageNet;

		public Cyrotor.FixedPoint PatronageStock;

		public Cyrotor.Mercury.Interop.DiplomaticPermissions Permissions;
	}
}
