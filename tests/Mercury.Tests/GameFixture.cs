using System;
using System.Diagnostics;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using UnityEngine;
using Assert = Xunit.Assert;

namespace Mercury.Tests
{
	/// <summary>
	/// One start of the game, as the example starts it, shared by the tests that go on from its main menu.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		/// <summary>
		/// Gets whether the game is in its out-game state with the main menu shown.
		/// </summary>
		public static bool IsAtMainMenu
		{
			get
			{
				MainMenuScreen mainMenu = Services.GetService<IWindowsService>()?.GetWindow<MainMenuScreen>();
				return mainMenu != null && mainMenu.Shown && Services.GetService<IRuntimeService>()?.Runtime?.FiniteStateMachine.CurrentState?.GetType().Name == "RuntimeState_OutGame";
			}
		}

		/// <summary>
		/// Starts the game to its main menu, for a player who went through the first-time experience, unless it is there.
		/// </summary>
		public void StartToMainMenu()
		{
			if (GameFixture.IsAtMainMenu)
			{
				return;
			}

			GameFixture.ShutDown();
			PlayerLoopDriver.Reset();
			Cyrotor.Framework.Application.Registry.SetValue(Registers.LogitechGSDK, false);
			FTUXScreen.MarkFTUXAsDone();
			Mercury.Player.Program.LoadScene("game");
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 120));
		}

		/// <summary>
		/// Shuts the game down once the tests that share it have run, so that a later start in this process begins afresh.
		/// </summary>
		public void Dispose()
		{
			GameFixture.ShutDown();
			PlayerLoopDriver.Reset();
		}

		/// <summary>
		/// Shuts the running game's managers down, the last one first, as the application does when it quits: the game
		/// lets go of what outlives its objects (the interface's static tables) on the way.
		/// </summary>
		private static void ShutDown()
		{
			Cyrotor.Framework.Application application = UnityEngine.Object.FindObjectOfType<Cyrotor.Framework.Application>();
			if (application == null)
			{
				return;
			}

			foreach (Manager manager in application.GetComponentsInChildren<Manager>(true).Reverse())
			{
				Cyrotor.Coroutine shutdown = new Cyrotor.Coroutine(manager.DoShutdown());
				for (int frame = 0; frame < 600 && !shutdown.IsFinished; frame++)
				{
					shutdown.Run();
					if (!shutdown.IsFinished)
					{
						PlayerLoopDriver.RunFrame();
					}
				}
			}
		}

		/// <summary>
		/// Runs frames until the condition holds, the program quits or the time (real seconds) passes.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, double seconds = 60)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!condition() && !PlayerLoopDriver.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
			{
				PlayerLoopDriver.RunFrame();
			}

			return condition();
		}

		/// <summary>
		/// Runs that many frames.
		/// </summary>
		public static void RunFrames(int count)
		{
			for (int frame = 0; frame < count && !PlayerLoopDriver.QuitRequested; frame++)
			{
				PlayerLoopDriver.RunFrame();
			}
		}
	}

	/// <summary>
	/// The tests that share one start of the game.
	/// </summary>
	[Xunit.CollectionDefinition("Game")]
	public class GameCollection : Xunit.ICollectionFixture<GameFixture>
	{
	}
}
