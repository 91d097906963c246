// Stand-in for the game's interop type CivicInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CivicInfo
	{
		public Cyrotor.Mercury.Interop.CivicActionFailureFlag ActivateCivicFailureFlags;

		public byte[] ActiveChoiceIndexPerMajorEmpire;

		public Cyrotor.Mercury.Interop.CivicActionFailureFlag CancelCivicFailureFlags;

		public Cyrotor.Mercury.Interop.CivicChoiceInfo[] Choices;

		public Cyrotor.StaticString CivicDefinitionName;

		public Cyrotor.Mercury.Data.Simulation.CivicStatuses[] CivicStatusPerMajorEmpire;

		public int NecessaryCivicIndex;
	}
}
