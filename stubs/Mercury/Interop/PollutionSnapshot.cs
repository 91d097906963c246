// Stand-in for the game's interop type PollutionSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PollutionSnapshot : Snapshot<PollutionSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID AtmosphereGUID;

			public int AtmospherePollutionLevel;

			public Cyrotor.FixedPoint AtmospherePollutionNet;

			public Cyrotor.FixedPoint AtmospherePollutionStock;

			public Cyrotor.FixedPoint AtmosphereWorldSizeFactor;

			public Cyrotor.StaticString AtmosphericPollutionStatusCategoryName;

			public Cyrotor.FixedPoint EndGameTreshold;

			public Cyrotor.StaticString PollutionDefinitionName;

			public Cyrotor.Mercury.Interop.PollutionSnapshot.PollutionParticipant[] PollutionParticipants;

			public int TopPolluterIndex;
		}
	}
}
