using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Mercury.Tests.Presentation;
using Xunit;
using Assert = Xunit.Assert;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;

namespace Mercury.Tests.Tutorial
{
	/// <summary>
	/// The tutorial's lessons in game.
	/// </summary>
	[Collection("Game")]
	public class TutorialTests
	{
		private readonly GameFixture game;

		public TutorialTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// At the intermediate level (the player's tutorial reset), the lesson of the default cursor shows in the tutorial
		/// window once the first turn has begun, anchored to the empire banner that it names; its Complete button completes
		/// it, and the tutorial keeps it complete. The box follows the banner when the banner moves.
		/// </summary>
		[Fact]
		public void ALessonShowsOnTheFirstTurnAndCompletes()
		{
			this.game.StartToMainMenu();
			ITutorialService tutorial = Services.GetService<ITutorialService>();
			tutorial.ResetAllTutorial();
			tutorial.ChangeLevel(TutorialLevel.Intermediate);
			tutorial.ChangeCategory(TutorialCategory.Any);
			GameSnapshot.Data data = InGame.NewGame();
			InGame.Start(this.game, data);

			data.CurrentTurn = 1;
			Snapshots.GameSnapshot.SetPresentationData(data);

			TutorialWindow_TextBox textBox = (TutorialWindow_TextBox)typeof(TutorialWindow).GetField("textBox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(WindowsUtils.GetWindow<TutorialWindow>());
			Assert.True(GameFixture.RunUntil(() => textBox.Shown && textBox.TutorialElementDefinitionName.ToString() == "Tutorial_01", 10));
			Assert.Same(WindowsUtils.GetWindow<EmpireBanner>(), typeof(TutorialWindow_TextBox).GetField("target", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(textBox));

			// When the banner moves, the box is placed again, with its arrow pointing at the banner's middle.
			UITransform arrow = (UITransform)typeof(TutorialWindow_TextBox).GetField("anchorArrow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(textBox);
			UITransform banner = WindowsUtils.GetWindow<EmpireBanner>().UITransform;
			UnityEngine.Rect bannerRect = banner.Rect;
			banner.Rect = new UnityEngine.Rect(bannerRect.x + 300f, bannerRect.y + 200f, bannerRect.width + 100f, bannerRect.height + 40f);
			float bannerMiddle = (banner.GlobalRect.xMin + banner.GlobalRect.xMax) * 0.5f;
			Assert.True(GameFixture.RunUntil(() => textBox.UITransform.GlobalRect.x + arrow.X == bannerMiddle, 5), $"The arrow points at x {textBox.UITransform.GlobalRect.x + arrow.X}, not at the banner's middle {bannerMiddle}.");
			banner.Rect = bannerRect;

			textBox.CompleteButton.Click();

			Assert.True(GameFixture.RunUntil(() => !textBox.Shown, 5));
			Assert.Equal(TutorialState.Complete, PresentationRoot.PresentationTutorialController.AllTutorialElements.Single(element => element.Definition.Name.ToString() == "Tutorial_01").State);
			TutorialElement[] saved = null;
			tutorial.LoadAllTutorial(ref saved);
			Assert.Equal(TutorialState.Complete, saved.Single(element => element.Definition.Name.ToString() == "Tutorial_01").State);
		}
	}
}
