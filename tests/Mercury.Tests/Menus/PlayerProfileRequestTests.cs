using Cyrotor.Framework;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.PlayerProfile;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class PlayerProfileRequestTests
	{
		private readonly GameFixture game;

		public PlayerProfileRequestTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The encyclopedia health check that the profile service starts fails with no server here; once dismissed it is
		/// no longer closed (its own reset keeps only its state), so it is not dismissed again every frame, and the
		/// encyclopedia counts as offline.
		/// </summary>
		[Fact]
		public void TheFailedHealthCheckIsDismissedOnce()
		{
			this.game.StartToMainMenu();
			PlayerProfileService service = (PlayerProfileService)Services.GetService<IPlayerProfileService>();
			GetEncyclopediaHealthCheckRequest request = Menus.Field<GetEncyclopediaHealthCheckRequest>(service, "encyclopediaHealthCheckRequest");
			Assert.True(GameFixture.RunUntil(() => !request.IsRunning, 30));
			GameFixture.RunFrames(1);

			Assert.Equal(ResponseState.Exception, request.ResponseState);
			Assert.False(request.IsClosed);
			Assert.False(request.NotifyIfNeeded());
			Assert.False(Services.GetService<IEncyclopediaService>().IsOnline);
		}
	}
}
