// Stand-in for the game's interop type ResourceAccessInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceAccessInfo
	{
		public Cyrotor.FixedPoint LevelAccess;

		public Cyrotor.StaticString ResourceDefinitionName;
	}
}
