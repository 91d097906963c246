using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cyrotor.Framework;
using Cyrotor.IO;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Persona;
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

		/// <summary>
		/// A token check answered with an error page instead of JSON (a gateway's 502) closes the request as the service
		/// being unavailable, rather than leaving it pending.
		/// </summary>
		[Fact]
		public void ATokenCheckAnsweredWithAnErrorPageClosesAsServiceUnavailable()
		{
			ConnectRequest request = new ConnectRequest(null);
			request.Start(new HttpClient(new Answer(HttpStatusCode.BadGateway, "<html><body>502 Bad Gateway</body></html>")), "token");
			Assert.True(GameFixture.RunUntil(() => request.IsClosed, 10));

			Assert.Equal(ResponseState.ServiceUnavailable, request.ResponseState);
			Assert.Equal(ConnexionFailureFlags.ServiceUnavailable, request.ConnexionFailures);
			Assert.True(request.NotifyIfNeeded());
			Assert.False(ConnectRequest.IsPending);
		}

		/// <summary>
		/// A persona answered with a valid profile closes the request as a success, with the profile's modification date,
		/// and the request is no longer pending once dismissed.
		/// </summary>
		[Fact]
		public void APersonaAnsweredWithAProfileClosesAsASuccess()
		{
			BinaryMemoryStream profile = new BinaryMemoryStream();
			default(PersonaSummary).Pack(profile);
			string json = "{\"player_profile\":\"" + Convert.ToBase64String(profile.ToArray()) + "\",\"portrait\":\"\",\"updated_at\":\"2020-01-01 00:00:00\"}";
			GetPlayerPersonaRequest request = new GetPlayerPersonaRequest(null);
			request.Start(new HttpClient(new Answer(HttpStatusCode.OK, json)), 7);
			Assert.True(GameFixture.RunUntil(() => request.IsClosed, 10));

			Assert.Equal(ResponseState.None, request.ResponseState);
			Assert.Equal(637134336000000000, request.DistantPlayerProfile.SharedData.LastModificationDate);
			Assert.True(request.NotifyIfNeeded());
			Assert.False(GetPlayerPersonaRequest.IsPending);
		}

		/// <summary>
		/// Answers every call with the given status and body.
		/// </summary>
		private sealed class Answer : HttpMessageHandler
		{
			private readonly HttpStatusCode status;
			private readonly string body;

			public Answer(HttpStatusCode status, string body)
			{
				this.status = status;
				this.body = body;
			}

			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				return Task.FromResult(new HttpResponseMessage(this.status) { Content = new StringContent(this.body) });
			}
		}
	}
}
