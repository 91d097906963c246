/*
 * Checks that FormatString turns colour tags into inline styles and bracketed icon names into icon
 * elements, and that it folds an enclosing colour into the icon.
 */
using Cyrotor.Mercury.Wiki.Helpers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Wiki
{
	public class LocalizationStringHelperTests
	{
		[Fact]
		public void GameMarkupBecomesWebMarkup()
		{
			Assert.Equal("<b style='color:#FF0000;'>Hi</b> and <i class='icon-food colored'></i>", LocalizationStringHelper.FormatString("<b><c=FF0000>Hi</c></b> and [FoodColored]"));
			Assert.Equal("<i class='icon-food' style='color:#00FF00;'></i> plain", LocalizationStringHelper.FormatString("<c=00FF00>[FoodColored]</c> plain"));
		}
	}
}
