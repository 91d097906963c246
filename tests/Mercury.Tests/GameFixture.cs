using System;
using System.Diagnostics;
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
		/// Gets whether the game is in its out-game state with the main menu shown, and not quitting.
		/// </summary>
		public static bool IsAtMainMenu
		{
			get
			{
				MainMenuScreen mainMenu = Services.GetService<IWindowsService>()?.GetWindow<MainMenuScreen>();
				return mainMenu != null && mainMenu.Shown && !Cyrotor.Framework.Application.IsQuitting && Services.GetService<IRuntimeService>()?.Runtime?.FiniteStateMachine.CurrentState?.GetType().Name == "RuntimeState_OutGame";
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

			GameFixture.StartGame();
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 120));
		}

		/// <summary>
		/// Starts the game anew as the example starts it, for a player who went through the first-time experience, once
		/// what a former start left in this process is gone.
		/// </summary>
		public static void StartGame()
		{
			GameFixture.Shutdown();
			Cyrotor.Framework.Application.Registry.SetValue(Registers.LogitechGSDK, false);
			FTUXScreen.MarkFTUXAsDone();
			Mercury.Player.Program.LoadScene("game");
		}

		/// <summary>
		/// Ends the running game as a quitting process would leave it: its runtime unloads (which releases what the
		/// runtime's load put in static helpers; found in the scene when the game quit and cleared its services), its
		/// services are cleared, then the engine drops every object; the sandbox thread stops, and the loading screen's locks,
		/// the presentation's listeners (the in-game windows of a started game) and its started mark go with the process.
		/// </summary>
		public static void Shutdown()
		{
			if ((Services.GetService<IRuntimeService>() ?? UnityEngine.Object.FindObjectOfType<Cyrotor.Framework.Runtime.RuntimeManager>()) is Manager runtimeManager)
			{
				GameFixture.RunToEnd(runtimeManager.DoShutdown());
			}

			Services.Clear();
			PlayerLoopDriver.Reset();
			Cyrotor.Mercury.Sandbox.SandboxManager.Shutdown();
			typeof(Cyrotor.Mercury.Presentation.Presentation).GetProperty("HasBeenStarted").SetValue(null, false);
			((System.Collections.Generic.List<string>)typeof(LoadingScreen).GetField("tags", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
			typeof(Cyrotor.Mercury.Presentation.Presentation).GetField("PresentationChange", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>
		/// Shuts the game down once the tests that share it are done.
		/// </summary>
		public void Dispose()
		{
			GameFixture.Shutdown();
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

		/// <summary>
		/// Presses and releases a key as the user does, a frame each.
		/// </summary>
		public static void PressKey(KeyCode key)
		{
			Input.SetKey(key, true);
			GameFixture.RunFrames(1);
			Input.SetKey(key, false);
			GameFixture.RunFrames(1);
		}

		private static void RunToEnd(System.Collections.IEnumerator routine)
		{
			while (routine.MoveNext())
			{
				if (routine.Current is System.Collections.IEnumerator nested)
				{
					GameFixture.RunToEnd(nested);
				}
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
