// Stand-in for the game's interop type AnimalGroupInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AnimalGroupInfo
	{
		public int Length;

		public Cyrotor.Mercury.Interop.MinorFactionStatuses MinorFactionStatus;

		public int TileIndex;

		public string UnitDefinitionName;
	}
}
