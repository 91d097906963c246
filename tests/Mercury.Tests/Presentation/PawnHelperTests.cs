/*
 * Checks both overloads of PawnHelper.GetAnimationMovementSpeed.
 */
using System.Collections.Generic;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Presentation;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Presentation
{
	public class PawnHelperTests
	{
		[Fact]
		public void PawnsMoveFasterOnLongerPathsWithinTheirGaits()
		{
			// Paths are straight rows of cells; a one-cell path has no step and gives speed 0.
			Assert.Equal(0f, PawnHelper.GetAnimationMovementSpeed(PawnHelperTests.Path(1)));
			Assert.Equal(0.5f, PawnHelper.GetAnimationMovementSpeed(PawnHelperTests.Path(3)));
			Assert.Equal(1f, PawnHelper.GetAnimationMovementSpeed(PawnHelperTests.Path(9)));

			// For these inputs, the float overload holds values inside 0.25 to 0.75: 0.1 rises to
			// 0.25, 1 drops to 0.75, and 0.6 passes unchanged.
			Assert.Equal(0.25f, PawnHelper.GetAnimationMovementSpeed(0.1f));
			Assert.Equal(0.6f, PawnHelper.GetAnimationMovementSpeed(0.6f));
			Assert.Equal(0.75f, PawnHelper.GetAnimationMovementSpeed(1f));
		}

		private static List<OffsetCoords> Path(int length)
		{
			var path = new List<OffsetCoords>();
			for (int index = 0; index < length; index++)
			{
				path.Add(new OffsetCoords(index, 0));
			}
			return path;
		}
	}
}
