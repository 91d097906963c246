// Stand-in for the game's interop type IdeologyInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct IdeologyInfo
	{
		public bool AreAxesUnlocked;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.IdeologicalAxisInfo> AxisInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.CulturalProximityInfo> CulturalProximityPerEmpire;

		public Cyrotor.StaticString IdeologicalCombination;

		public bool IsCombinationUnlocked;
	}
}
