// Stand-in for the game's interop type EmpireIdeologyStatistics.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireIdeologyStatistics
	{
		public Cyrotor.StaticString IdeologicalAxisDefinitionName;

		public Cyrotor.StaticString IdeologicalOrientationDefinitionName;

		public int NumberOfTurns;
	}
}
