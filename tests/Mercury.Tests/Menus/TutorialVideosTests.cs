using System.Linq;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Renderers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class TutorialVideosTests
	{
		private readonly GameFixture game;

		public TutorialVideosTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Tutorials lists the tutorial videos of the game's data, each under its title; a video's button shows the
		/// video window, playing, which pauses at the video's end (its blank movie has no frames) and closes by its close
		/// button; the main menu button goes back.
		/// </summary>
		[Fact]
		public void TutorialsListTheVideos()
		{
			this.game.StartToMainMenu();
			TutorialVideosScreen screen = Menus.Window<TutorialVideosScreen>();
			Menus.Click(Menus.Window<MainMenuScreen>(), "tutorialsButton");
			Assert.True(GameFixture.RunUntil(() => screen.Shown, 5));

			string[] titles = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.UI.UIMapper>(false).OfType<TutorialVideoUIMapper>().OrderBy(mapper => mapper.SortPriority).Select(mapper => mapper.Title).ToArray();
			Assert.NotEmpty(titles);
			Assert.Equal(titles, screen.GetComponentsInChildren<TutorialVideoItem>().Select(item => Menus.Field<UILabel>(item, "title").Text));

			ControllableVideoWindow video = Menus.Window<ControllableVideoWindow>();
			Menus.Click(screen.GetComponentsInChildren<TutorialVideoItem>()[0], "button");
			Assert.True(GameFixture.RunUntil(() => video.Shown, 5));
			Assert.False(Menus.Field<Cyrotor.UI.Interactables.UIToggle>(video, "playPauseToggle").State);
			Menus.Click(video, "closeButton");
			Assert.True(GameFixture.RunUntil(() => !video.Shown && screen.Shown, 5));

			Menus.Click(screen, "mainMenuButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 5));
		}
	}
}
