// Stand-in for the game's interop type LastConstructionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LastConstructionInfo
	{
		public Cyrotor.StaticString ConstructionDefinitionName;

		public int TileIndex;
	}
}
