using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class CommunityTests
	{
		private readonly GameFixture game;

		public CommunityTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Community opens the community screen, whose sign-in button opens the sign-in screen; a name and a
		/// password typed and entered send the sign-in request, which fails with no account server here, and the screen
		/// shows the failure and stays for another try.
		/// </summary>
		[Fact]
		public void TheSignInFromTheCommunityScreenFailsAndShowsItsError()
		{
			this.game.StartToMainMenu();
			CommunityScreen community = Menus.Window<CommunityScreen>();
			Menus.Click(Menus.Window<MainMenuScreen>(), "communityButton");
			Assert.True(GameFixture.RunUntil(() => community.Shown, 5));

			G2GConnectionScreen signIn = Menus.Window<G2GConnectionScreen>();
			Menus.Click(community, "g2gConnectionButton");
			Assert.True(GameFixture.RunUntil(() => signIn.Shown, 5));
			UILabel error = Menus.Field<UILabel>(signIn, "errorLabel");
			Assert.False(error.UITransform.VisibleSelf);

			UITextField name = Menus.Field<UITextField>(signIn, "usernameTextField");
			name.Type("player");
			name.Validate();
			UITextField password = Menus.Field<UITextField>(signIn, "passwordTextField");
			password.Type("secret");
			password.Validate();
			Assert.Equal(PlayerProfileConnectionStatus.Connecting, Cyrotor.Framework.Services.GetService<IPlayerProfileService>().ConnectionStatus);
			Assert.Equal(string.Empty, password.Text);

			Assert.True(GameFixture.RunUntil(() => error.UITransform.VisibleSelf, 30));
			Assert.Contains("%ResponseStateServiceUnavailable", error.Text);
			Assert.NotEqual(PlayerProfileConnectionStatus.Connected, Cyrotor.Framework.Services.GetService<IPlayerProfileService>().ConnectionStatus);
			Assert.True(signIn.Shown);
			Assert.True(signIn.UITransform.InteractiveSelf);
		}
	}
}
