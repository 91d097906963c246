/*
 * Checks DiscreteScrollUtils, which turns an analog scroll vector into one step per axis and
 * limits how often a repeated step may fire.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.UI
{
	public class DiscreteScrollUtilsTests
	{
		[Fact]
		public void AnAxisStepsFromHalfItsRangeOn()
		{
			// Only the queried component counts: 0.5 gives a step and 0.4 does not, while the
			// other component is ignored even at full deflection.
			Assert.Equal(1, DiscreteScrollUtils.GetScrollHorizontalStep(new Vector2(0.5f, -1f)));
			Assert.Equal(-1, DiscreteScrollUtils.GetScrollHorizontalStep(new Vector2(-0.5f, 1f)));
			Assert.Equal(0, DiscreteScrollUtils.GetScrollHorizontalStep(new Vector2(0.4f, 1f)));
			Assert.Equal(1, DiscreteScrollUtils.GetScrollVerticalStep(new Vector2(-1f, 0.5f)));
			Assert.Equal(-1, DiscreteScrollUtils.GetScrollVerticalStep(new Vector2(1f, -0.5f)));
			Assert.Equal(0, DiscreteScrollUtils.GetScrollVerticalStep(new Vector2(1f, -0.4f)));
		}

		[Fact]
		public void ARepeatedScrollWaitsOneIntervalAndNeverComesAtAnInvalidRate()
		{
			// With rate 4, a scroll 300 ms ago is past the interval and one 100 ms ago is not.
			Assert.True(DiscreteScrollUtils.ShouldDiscreteScroll(DateTime.Now.AddMilliseconds(-300), 4f));
			Assert.False(DiscreteScrollUtils.ShouldDiscreteScroll(DateTime.Now.AddMilliseconds(-100), 4f));
			// A zero rate refuses even when the last scroll is as old as DateTime.MinValue.
			Assert.False(DiscreteScrollUtils.ShouldDiscreteScroll(DateTime.MinValue, 0f));
		}
	}
}
