// Stand-in for the game's interop type RequestCulturalOsmosisSaleItem.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestCulturalOsmosisSaleItem : Request
	{
		public Cyrotor.StaticString ChoiceName;

		public Cyrotor.Mercury.Interop.OsmosisCivicInfo CivicInfo;

		public Cyrotor.Mercury.Interop.CulturalOsmosisEventInfo.Type EventType;

		public Cyrotor.StaticString ItemName;

		public int ProposingEmpireIndex;

		public int ReceivingEmpireIndex;

		public ulong SettlementGuid;

		public Cyrotor.Mercury.Interop.TechnologyInfo TechnologyInfo;
	}
}
