// Stand-in for the game's interop type NationalProjectInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NationalProjectInfo
	{
		public Cyrotor.Mercury.Interop.NationalProjectInfo[] Data;

		public int EmpireIndex;

		public int IterationCount;

		public int Length;

		public Cyrotor.StaticString NationalProjectFamily;

		public int PoolAllocationIndex;
	}
}
