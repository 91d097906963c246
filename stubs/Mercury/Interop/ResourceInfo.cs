// Stand-in for the game's interop type ResourceInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceInfo
	{
		public Cyrotor.FixedPoint AccessCount;

		public bool HasAppeared;

		public bool IsDiscovered;

		public bool IsExtractionUnlocked;

		public bool IsWondrous;

		public Cyrotor.Mercury.Simulation.FailureFlags ResourceFailureFlags;

		public Cyrotor.Mercury.Interop.ResourceUnlockInfo ResourceUnlockInfo;
	}
}
