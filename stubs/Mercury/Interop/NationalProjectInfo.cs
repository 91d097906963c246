// Stand-in for the game's interop type NationalProjectInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NationalProjectInfo
	{
		public int EmpireIndex;

		public int IterationCount;

		public Cyrotor.StaticString NationalProjectFamily;

		public int PoolAllocationIndex;

	}
}
