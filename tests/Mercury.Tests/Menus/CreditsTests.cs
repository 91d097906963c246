using Cyrotor.Mercury.UI;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class CreditsTests
	{
		private readonly GameFixture game;

		public CreditsTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Credits shows the credits screen, which closes once its credits have scrolled by (the shipped file
		/// lists none) and gives the main menu back.
		/// </summary>
		[Fact]
		public void CreditsOpenAndCloseBackToTheMainMenu()
		{
			this.game.StartToMainMenu();
			CreditsScreen credits = Menus.Window<CreditsScreen>();
			bool shown = false;
			credits.VisibilityChange += (showable, before, after) => shown |= credits.Shown;
			Menus.Click(Menus.Window<MainMenuScreen>(), "creditsButton");
			Assert.True(shown);
			Assert.True(GameFixture.RunUntil(() => !credits.Shown && GameFixture.IsAtMainMenu, 5));
		}
	}
}
