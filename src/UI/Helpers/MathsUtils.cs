namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Arithmetic shared by the panels that show a stock filling up turn after turn.
	/// </summary>
	public static class MathsUtils
	{
		/// <summary>
		/// A stock changes by a net amount each turn; each time it crosses a whole threshold
		/// (max), one element is gained (or lost when the net is negative).
		/// Gives the number of elements gained at the next crossing (negative for a loss) and the
		/// turns before it. A zero net or max gives 0 elements and -1 turns.
		/// </summary>
		public static void ComputeNetDetails(FixedPoint net, FixedPoint stock, FixedPoint max, out int numberOfElements, out int numberOfTurns)
		{
			numberOfElements = 0;
			numberOfTurns = -1;
			if (net == FixedPoint.Zero || max <= FixedPoint.Zero)
			{
				return;
			}
			FixedPoint absoluteNet = FixedPoint.Abs(net);
			FixedPoint remaining = (net > FixedPoint.Zero) ? (max - stock) : stock;
			if (remaining < FixedPoint.Zero)
			{
				remaining = FixedPoint.Zero;
			}
			numberOfTurns = System.Math.Max(1, FixedPoint.CeilToInt(remaining / absoluteNet));
			int elements = System.Math.Max(1, FixedPoint.FloorToInt(absoluteNet / max));
			numberOfElements = (net > FixedPoint.Zero) ? elements : -elements;
		}
	}
}
