// Stand-in for the game's interop type TechnologyInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TechnologyInfo
	{
		public TechnologyInfo()
		{
			this = (TechnologyInfo)Snapshot.Blank(this);
		}

		public int IndexInQueue;

		public bool IsInQueue;

		public int NumberOfRemainingResearchTurn;

		public Cyrotor.StaticString[] PrerequisiteTechnologyNames;

		public Cyrotor.FixedPoint ResearchCost;

		public Cyrotor.FixedPoint ResearchGainInPercent;

		public Cyrotor.FixedPoint ResearchInvestedInPercent;

		public Cyrotor.StaticString TechnologyDefinitionName;

		public int TechnologyEraIndex;

		public Cyrotor.Mercury.Simulation.TechnologyStates TechnologyState;

		public Cyrotor.Mercury.Interop.UnlockInfo[] UnlockInfo;
	}
}
