/*
 * Carries one tutorial's definition, state, per-level lock data, linked indexes and priority, and
 * orders elements by the flag bits of their domain.
 */
using System;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	[Serializable]
	public struct TutorialElement : IComparable<TutorialElement>
	{
		public TutorialElementDefinition Definition;
		public TutorialState State;
		public TutorialLockData[] LockDataPerLevel;
		public int[] SlaveTutorialIndexes;
		public int TutorialChainNextElementIndex;
		public int Priority;
		public int[][] SkippedTutorialIndexPerUITargets;
		public bool NotVisible;
		
		public int CompareTo(TutorialElement otherElement)
		{
			var otherDomain = (uint)otherElement.Definition.Domain;
			var domain = (uint)Definition.Domain;
			if (otherDomain == domain)
				return 0;

			// Multi-flag domains sort after single-flag ones; two multi-flag domains compare
			// equal.
			var isMultiDomain = TutorialHelper.HasMoreThanOneFlag(domain);
			var isOtherMultiDomain = TutorialHelper.HasMoreThanOneFlag(otherDomain);

			if (isMultiDomain && isOtherMultiDomain)
				return 0;

			if (isMultiDomain)
				return 1;

			if (isOtherMultiDomain)
				return -1;
			
			// Equality returned earlier, so domain 4 against 2 gives 1, sorting later.
			if (otherDomain <= domain)
				return 1;

			return -1;
		}
	}
}
