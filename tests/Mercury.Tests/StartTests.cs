using System.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests
{
	public class StartTests
	{
		/// <summary>
		/// The game started as the example starts it, for a player who went through the first-time experience, runs its
		/// runtime's bootstrapper, enters the out-game state and shows the main menu.
		/// </summary>
		[Fact]
		public void TheGameStartsToTheMainMenu()
		{
			GameFixture.StartGame();

			bool bootstrapped = false;
			MainMenuScreen mainMenu = null;
			Stopwatch clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < 120 && !PlayerLoopDriver.QuitRequested && !(mainMenu != null && mainMenu.Shown))
			{
				PlayerLoopDriver.RunFrame();
				bootstrapped |= Services.GetService<IRuntimeService>()?.Runtime?.FiniteStateMachine.CurrentState?.GetType().Name == "RuntimeState_Bootstrapper";
				mainMenu = Services.GetService<IWindowsService>()?.GetWindow<MainMenuScreen>();
			}

			Assert.True(bootstrapped);
			Assert.False(PlayerLoopDriver.QuitRequested);
			Assert.Equal("RuntimeState_OutGame", Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState.GetType().Name);
			Assert.True(mainMenu.Shown);
		}
	}
}
