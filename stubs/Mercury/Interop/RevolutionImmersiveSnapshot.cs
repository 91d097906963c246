// Stand-in for the game's interop type RevolutionImmersiveSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RevolutionImmersiveSnapshot : Snapshot<RevolutionImmersiveSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int PostRevolutionDuration;

			public Cyrotor.Mercury.Interop.EffectEvaluation PostRevolutionEffectEvaluation;

			public int RevolutionDuration;

			public Cyrotor.Mercury.Interop.EffectEvaluation RevolutionEffectEvaluation;
		}
	}
}
