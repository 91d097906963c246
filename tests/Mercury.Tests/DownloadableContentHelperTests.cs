/*
 * Checks DownloadableContentHelper.IsValidInSession against a session bit mask.
 */
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests
{
	public class DownloadableContentHelperTests
	{
		[Fact]
		public void AContentIsInTheSessionWhenItsBitIsActiveAndContentZeroAlwaysIs()
		{
			DownloadableContentPrerequisite none = new DownloadableContentPrerequisite { DownloadableContent = 0 };
			DownloadableContentPrerequisite third = new DownloadableContentPrerequisite { DownloadableContent = 3 };

			Assert.True(DownloadableContentHelper.IsValidInSession(0, ref none));
			// Mask 1 | 8 is 9, with bits 0 and 3 set, so content 3 passes; 1 | 4 lacks bit 3, so
			// it fails.
			Assert.True(DownloadableContentHelper.IsValidInSession(1 | 8, ref third));
			Assert.False(DownloadableContentHelper.IsValidInSession(1 | 4, ref third));
		}
	}
}
