using System.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests
{
	public class StartTests
	{
		/// <summary>
		/// The game started as the example starts it, for a player who went through the first-time experience, starts its
		/// managers, runs its runtime's bootstrapper and enters the out-game state.
		/// </summary>
		[Fact]
		public void TheGameStartsToTheOutGameState()
		{
			PlayerLoopDriver.Reset();
			Cyrotor.Framework.Application.Registry.SetValue(Registers.LogitechGSDK, false);
			FTUXScreen.MarkFTUXAsDone();
			Mercury.Player.Program.LoadScene("game");

			bool bootstrapped = false;
			bool outGame = false;
			Stopwatch clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < 120 && !PlayerLoopDriver.QuitRequested && !outGame)
			{
				PlayerLoopDriver.RunFrame();
				string state = Services.GetService<IRuntimeService>()?.Runtime?.FiniteStateMachine.CurrentState?.GetType().Name;
				bootstrapped |= state == "RuntimeState_Bootstrapper";
				outGame |= state == "RuntimeState_OutGame";
			}

			Assert.True(bootstrapped);
			Assert.True(outGame);
		}
	}
}
