using System;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Computations on the stocks that the UI shows filling up (or emptying) turn after turn.
	/// </summary>
	public static class MathsUtils
	{
		/// <summary>
		/// For a stock that changes by <paramref name="net"/> each turn and gives one unit each
		/// time it goes through <paramref name="max"/> (or takes one each time it goes below zero
		/// when the net is negative): the number of turns until the next unit, and the number of
		/// units gained then (negative when units are lost). For example, a stock of 0.5 with a
		/// net of 0.2 and a max of 1 gives 3 turns and 1 unit. With a net of zero, or a max that
		/// is not positive, no unit comes: 0 units and -1 turns.
		/// </summary>
		public static void ComputeNetDetails(FixedPoint net, FixedPoint stock, FixedPoint max, out int numberOfUnits, out int numberOfTurns)
		{
			numberOfUnits = 0;
			numberOfTurns = -1;
			if (net == FixedPoint.Zero || max <= FixedPoint.Zero)
			{
				return;
			}
			if (net > FixedPoint.Zero)
			{
				FixedPoint remaining = FixedPoint.Max(max - stock, FixedPoint.Zero);
				numberOfTurns = Math.Max(1, FixedPoint.CeilToInt(remaining / net));
				FixedPoint reached = stock + net * numberOfTurns;
				numberOfUnits = Math.Max(1, FixedPoint.FloorToInt(reached / max));
			}
			else
			{
				FixedPoint loss = -net;
				FixedPoint remaining = FixedPoint.Max(stock, FixedPoint.Zero);
				numberOfTurns = Math.Max(1, FixedPoint.CeilToInt(remaining / loss));
				FixedPoint below = loss * numberOfTurns - remaining;
				numberOfUnits = -Math.Max(1, FixedPoint.FloorToInt(below / max) + 1);
			}
		}
	}
}
