// Stand-in for the game's interop type CivilizationInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CivilizationInfo
	{
		public Cyrotor.Mercury.Interop.EraSummaryInfo[] EraSummariesByEraIndex;

		public int EraSummariesLength;
	}
}
