// Stand-in for the game's interop type AnimalGroupInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AnimalGroupInfo
	{
		public object Data;

		public int Length;

		public Cyrotor.Mercury.Interop.MinorFactionStatuses MinorFactionStatus;

		public int RemainingLifeTimeInTurns;

		public int TileIndex;

		public string UnitDefinitionName;
	}
}
