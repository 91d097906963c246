using System;
using System.IO;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.StateShare;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Renderers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.StateShare
{
	/// <summary>
	/// A game started with the platform's startup buffer of a shared state.
	/// </summary>
	[Collection("Game")]
	public class StateShareTests
	{
		/// <summary>
		/// A startup buffer that does not unpack is dropped, and the bootstrapper tells the player that the shared state
		/// could not be started.
		/// </summary>
		[Fact]
		public void AStartupBufferThatDoesNotUnpackShowsTheBootstrappersError()
		{
			StateShareTests.StartWithStartupBuffer(new byte[] { 1, 2, 3 });

			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<MessageBox>().Any(box => box.Shown && box.GetComponentsInChildren<UILabel>(true).Any(label => label.Text == "%StateShareStartupGameStateErrorTitle")), 120));
			Assert.Null(Services.GetService<IStateShareBufferManagerService>().GetStateShareHeader());
			Assert.False(Services.GetService<IStateShareTransactionService>().HasStartupBuffer);
		}

		private static void StartWithStartupBuffer(byte[] buffer)
		{
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mercury-tests-startup-buffer");
			File.WriteAllBytes(path, buffer);
			Cyrotor.Framework.Application.Registry.SetValue(StateShareTransactionManager.StartupBufferRegistryKey, path);
			GameFixture.StartGame();
		}
	}
}
