using System;
using System.IO;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.IO;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Session;
using Cyrotor.Framework.StateShare;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Renderers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.StateShare
{
	/// <summary>
	/// A game's shared state: published from the pause menu, and started from the platform's startup buffer.
	/// </summary>
	[Collection("Game")]
	public class StateShareTests
	{
		private readonly GameFixture game;

		public StateShareTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// A start with a startup buffer unpacks its header, and the bootstrapper's state share path opens a quick-start
		/// session whose lobby takes the header's seed and empire slots.
		/// </summary>
		[Fact]
		public void AStartupBufferStartsAGameFromItsHeader()
		{
			StateShareHeader header = new StateShareHeader { UserName = "Publisher", Fame = 120, WorldSeed = 4321 };
			header.Slots = new[] { new StateShareHeader.SlotInfo { FactionId = 1, GameDifficultyId = 2, ColorId = 3, EmpireSymbolId = 0xFF } };
			using (BinaryMemoryStream stream = new BinaryMemoryStream())
			{
				header.Pack(stream);
				StateShareTests.StartWithStartupBuffer(stream.ToArray());
			}

			Assert.True(GameFixture.RunUntil(() => (Services.GetService<ISessionService>()?.Session as Cyrotor.Mercury.Session.Session)?.Slots.Count == 1 && Services.GetService<ISessionService>().Session.Metadata.GetMetadata(GameOptionsManager.SeedOptionName.ToString()) == "4321", 120));
			Assert.Equal("Publisher", Services.GetService<IStateShareBufferManagerService>().GetStateShareHeader().UserName);
			SessionSlot slot = ((Cyrotor.Mercury.Session.Session)Services.GetService<ISessionService>().Session).Slots[0];
			Assert.Equal("Faction_01", slot.FactionName.ToString());
			Assert.Equal("GameDifficulty_Easy", slot.GameDifficulty.ToString());
			Assert.Equal(3, slot.ColorIndex);
		}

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

		/// <summary>
		/// In game, the menu banner's pause menu › state share opens the state share screen, which packs the game's state
		/// share header (the player, the fame the simulation presents, the game's slots) and hands the buffer to the
		/// transaction manager; the buffer unpacks as the bootstrapper unpacks a startup buffer.
		/// </summary>
		[Fact]
		public void ThePauseMenusStateSharePublishesTheGamesHeader()
		{
			Mercury.Tests.Presentation.InGame.Start(this.game, Mercury.Tests.Presentation.InGame.NewGame());
			Snapshots.StateShareSnapshot.SetPresentationData(new StateShareSnapshot.Data { Fame = 42, PublisherEvents = new ListOfStruct<StateShareInfo>(), SubscriberEvents = new ListOfStruct<StateShareInfo>() });
			PauseMenuModalWindow pauseMenu = WindowsUtils.GetWindow<PauseMenuModalWindow>();
			StateShareScreen stateShareScreen = WindowsUtils.GetWindow<StateShareScreen>();

			StateShareTests.Field<UIButton>(WindowsUtils.GetWindow<MenuBanner>(), "pauseMenuButton").Click();
			Assert.True(GameFixture.RunUntil(() => pauseMenu.Shown, 5));
			StateShareTests.Field<UIToggle>(pauseMenu, "stateShareToggle").Click();
			Assert.True(GameFixture.RunUntil(() => stateShareScreen.Shown, 5));

			StateShareHeader header = new StateShareHeader();
			header.Unpack(new BinaryMemoryStream(((StateShareTransactionManager)Services.GetService<IStateShareTransactionService>()).PublisherBuffer), 0);
			Assert.Equal(Cyrotor.Framework.Application.UserName, header.UserName);
			Assert.Equal(42, header.Fame);
			Assert.Equal(((Cyrotor.Mercury.Session.Session)Services.GetService<ISessionService>().Session).Slots.Count, header.Slots.Length);
		}

		private static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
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
