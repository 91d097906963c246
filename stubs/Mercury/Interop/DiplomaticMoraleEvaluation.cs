// Stand-in for the game's interop type DiplomaticMoraleEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticMoraleEvaluation
	{
		public int BonusDefaultMoraleFromAffinity;

		public object DefaultMorale;

		public Cyrotor.Mercury.FixedPoint DeltaInstant;

		public int DeltaInstantCount;

		public string[] DeltaInstantLines;

		public Cyrotor.Mercury.FixedPoint[] DeltaInstantValues;

		public Cyrotor.Mercury.FixedPoint DeltaOverTime;

		public int DeltaOverTimeCount;

		public string[] DeltaOverTimeLines;

		public Cyrotor.Mercury.FixedPoint[] DeltaOverTimeValues;

		public object MaxMorale;

		public object Morale;

	}
}
