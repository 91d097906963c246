// Stand-in for the game's interop type TradeRoadPathComputeOptions.
using System;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum TradeRoadPathComputeOptions
	{
		None = 0,
		AvailableExtractors = 1 << 0,
		ExcludeBlockade = 1 << 1,
	}
}
