// Stand-in for the game's interop type MinorPatronageSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class MinorPatronageSnapshot : Snapshot<MinorPatronageSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.FixedPoint AssimilationCost;

			public Cyrotor.Mercury.Data.Simulation.PatronageDefinition.PatronizeCurrency AssimilationCurrency;

			public Cyrotor.Mercury.Simulation.FailureFlags AssimilationFailureFlags;

			public Cyrotor.FixedPoint BribeCost;

			public Cyrotor.Mercury.Simulation.FailureFlags BribeFailureFlags;

			public Cyrotor.StaticString PatronageDefinition;

			public Cyrotor.FixedPoint PraiseCost;

			public Cyrotor.Mercury.Simulation.FailureFlags PraiseFailureFlags;

			public int[] RankedMajorEmpirePatron;

			public Cyrotor.Mercury.Interop.PatronageRelationWithMajor[] RelationWithMajors;
		}

		public void Start(int arg0, Cyrotor.Mercury.Interop.MinorPatronageSnapshot.ActivationFlags arg1)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			FamilyCollected = 1 << 0,
			ImperialPanel = 1 << 1,
		}
	}
}
