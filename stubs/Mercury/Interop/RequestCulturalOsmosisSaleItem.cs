// Stand-in for the game's interop type RequestCulturalOsmosisSaleItem.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestCulturalOsmosisSaleItem : Request
	{
		public object ChoiceName;

		public Cyrotor.Mercury.Interop.OsmosisCivicInfo CivicInfo;

		public object EventType;

		public object ItemName;

		public object ProposingEmpireIndex;

		public object ReceivingEmpireIndex;

		public object SettlementGuid;

		public Cyrotor.Mercury.Interop.TechnologyInfo TechnologyInfo;

	}
}
