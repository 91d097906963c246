// Stand-in for the game's interop type RequestConstructibleDistrictPrerequisites.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestConstructibleDistrictPrerequisites : Request
	{
		public bool AnyMissingDistricts;

		public Cyrotor.StaticString DefinitionName;

		public System.Array DistrictPrerequisiteOutputs;

		public int DistrictPrerequisiteOutputsCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;


		public partial struct ConstructibleDistrictPrerequisiteEvaluation
		{
			public int CurrentDistrictCount;

			public int DesiredDistrictCount;

			public Cyrotor.StaticString DistrictDefinitionName;

			public bool IsValid;

			public string Text;
		}
	}
}
