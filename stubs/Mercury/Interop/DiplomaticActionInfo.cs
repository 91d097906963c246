// Stand-in for the game's interop type DiplomaticActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticActionInfo
	{
		public DiplomaticActionInfo()
		{
			this = (DiplomaticActionInfo)Snapshot.Blank(this);
		}

		public Cyrotor.Mercury.Data.Simulation.DiplomaticAction Action;

		public int[] Badges;

		public Cyrotor.FixedPoint CostForEmpire;

		public Cyrotor.Mercury.Interop.Agreements DestinationAgreements;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticStateType DestinationStateType;

		public Cyrotor.Mercury.Interop.DiplomaticActionFailureFlags DiplomaticActionFailureFlags;

		public Cyrotor.FixedPoint InfluenceCostForEmpire;

		public Cyrotor.FixedPoint MoralGain;

		public Cyrotor.FixedPoint OtherEmpireMoralGain;
	}
}
