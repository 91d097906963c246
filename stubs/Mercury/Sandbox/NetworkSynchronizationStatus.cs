// Stand-in for the game's simulation type NetworkSynchronizationStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public enum NetworkSynchronizationStatus
	{
		Desynchronized = 0,
		DesynchronizedAndOutdatedFile = 1,
		DesynchronizedMissingFile = 2,
		DesynchronizedUnreadableFile = 3,
		StandBy = 4,
		SynchronizationFailure = 5,
		SynchronizationSuspectedFailure = 6,
		SynchronizationSuspectedSeriousFailure = 7,
		Synchronized = 8,
		Unsynchronized = 9,
		Valid = 10,
	}
}
