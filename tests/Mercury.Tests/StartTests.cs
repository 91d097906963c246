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
		/// runtime's bootstrapper, enters the out-game state and shows the main menu, also past an unreadable autostart save.
		/// </summary>
		[Fact]
		public void TheGameStartsToTheMainMenu()
		{
			string autoStartSaves = System.IO.Path.Combine(Cyrotor.Framework.Path.FullPath, "Public", "AutoStartSaves");
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(autoStartSaves, "Unreadable"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(autoStartSaves, "Unreadable", "Descriptor"), "garbage");
			System.IO.File.WriteAllText(System.IO.Path.Combine(autoStartSaves, "Unreadable.ctr"), "garbage");
			bool bootstrapped = false;
			MainMenuScreen mainMenu = null;
			try
			{
				GameFixture.StartGame();

				Stopwatch clock = Stopwatch.StartNew();
				while (clock.Elapsed.TotalSeconds < 120 && !PlayerLoopDriver.QuitRequested && !(mainMenu != null && mainMenu.Shown))
				{
					PlayerLoopDriver.RunFrame();
					bootstrapped |= Services.GetService<IRuntimeService>()?.Runtime?.FiniteStateMachine.CurrentState?.GetType().Name == "RuntimeState_Bootstrapper";
					mainMenu = Services.GetService<IWindowsService>()?.GetWindow<MainMenuScreen>();
				}
			}
			finally
			{
				System.IO.Directory.Delete(autoStartSaves, true);
			}

			Assert.True(bootstrapped);
			Assert.False(PlayerLoopDriver.QuitRequested);
			Assert.Equal("RuntimeState_OutGame", Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState.GetType().Name);
			Assert.True(mainMenu.Shown);
		}
	}
}
