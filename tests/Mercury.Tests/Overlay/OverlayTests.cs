using System.Linq;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Overlay;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Overlay
{
	[Collection("Game")]
	public class OverlayTests
	{
		private readonly GameFixture game;

		public OverlayTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The overlay key shows the overlay with the list of its windows, one of each overlay window of the game; the key
		/// again hides it.
		/// </summary>
		[Fact]
		public void TheOverlayKeyShowsTheWindowList()
		{
			this.game.StartToMainMenu();
			PopupWindowManager manager = Object.FindObjectOfType<PopupWindowManager>();
			Assert.False(manager.IsVisible);

			OverlayTests.PressKey(KeyCode.BackQuote);

			Assert.True(manager.IsVisible);
			string[] listed = GUIRecorder.LastFrame.Where(record => record.Kind == "Toggle").Select(record => record.Text).ToArray();
			Assert.Contains("FloatingWindow_SandboxStatus", listed);
			Assert.Contains("FloatingWindow_RemoteSandboxes", listed);
			Assert.Contains("FloatingWindow_Chat", listed);
			Assert.Contains("FloatingWindow_FameRankingUtility", listed);
			Assert.Equal(listed.Length, listed.Distinct().Count());
			Assert.Equal(manager.PopupWindows.Count(), listed.Length);

			OverlayTests.PressKey(KeyCode.BackQuote);

			Assert.False(manager.IsVisible);
			Assert.DoesNotContain(GUIRecorder.LastFrame, record => record.Text == "FloatingWindow_Chat");
		}

		/// <summary>
		/// The remote sandboxes window, opened from the overlay's list, draws the sandbox snapshot; its toggle makes the
		/// sandbox drop the orders it receives.
		/// </summary>
		[Fact]
		public void TheRemoteSandboxesWindowDrawsTheSandboxSnapshot()
		{
			this.game.StartToMainMenu();
			Snapshots.SandboxSnapshot.SetPresentationData(new SandboxSnapshot.Data
			{
				Frame = 42,
				CurrentSandboxStateName = "SandboxState_TurnMain",
				RemoteSandboxReplicatedData = new[] { new RemoteSandboxReplicatedData { SandboxStateType = typeof(OverlayTests) } },
				RemoteSandboxReplicatedDataCount = 1,
			});
			SandboxManager.DropReceivedOrders = false;
			OverlayTests.PressKey(KeyCode.BackQuote);

			GUIRecorder.Click("FloatingWindow_RemoteSandboxes");
			GameFixture.RunFrames(1);

			Assert.True(GUIRecorder.Drew("FloatingWindow_RemoteSandboxes"));
			Assert.True(GUIRecorder.Drew("Frame: 42"));
			Assert.True(GUIRecorder.Drew("Sandbox State: SandboxState_TurnMain"));
			Assert.True(GUIRecorder.Drew("Sandbox State: OverlayTests"));

			GUIRecorder.Click("Drop received orders");
			GameFixture.RunFrames(1);

			Assert.True(SandboxManager.DropReceivedOrders);
		}

		/// <summary>
		/// Presses and releases a key as the user does, a frame each.
		/// </summary>
		private static void PressKey(KeyCode key)
		{
			Input.SetKey(key, true);
			GameFixture.RunFrames(1);
			Input.SetKey(key, false);
			GameFixture.RunFrames(1);
		}
	}
}
