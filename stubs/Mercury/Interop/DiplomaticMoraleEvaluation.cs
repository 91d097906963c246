// Stand-in for the game's interop type DiplomaticMoraleEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticMoraleEvaluation
	{
		public int BonusDefaultMoraleFromAffinity;

		public Cyrotor.FixedPoint DefaultMorale;

		public Cyrotor.FixedPoint DeltaInstant;

		public int DeltaInstantCount;

		public string[] DeltaInstantLines;

		public Cyrotor.FixedPoint[] DeltaInstantValues;

		public Cyrotor.FixedPoint DeltaOverTime;

		public int DeltaOverTimeCount;

		public string[] DeltaOverTimeLines;

		public Cyrotor.FixedPoint[] DeltaOverTimeValues;

		public Cyrotor.FixedPoint MaxMorale;

		public Cyrotor.FixedPoint Morale;
	}
}
