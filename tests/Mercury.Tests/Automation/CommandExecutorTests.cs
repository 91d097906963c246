using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Automation;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Automation
{
	public class CommandExecutorTests : IDisposable
	{
		public void Dispose()
		{
			PlayerLoopDriver.Reset();
		}

		[Fact]
		public void ACommandThatCompletesExitsWithZero()
		{
			Assert.Equal(0, CommandExecutorTests.Run("DoNothing", new Dictionary<string, string> { { "exitDelay", "0" } }));
		}

		[Fact]
		public void AnUnknownCommandOrAFailingCommandExitsWithOne()
		{
			Assert.Equal(1, CommandExecutorTests.Run("Unknown", new Dictionary<string, string>()));
			Assert.Equal(1, CommandExecutorTests.Run("Exception", new Dictionary<string, string> { { "delay", "0" } }));
		}

		private static int Run(string command, Dictionary<string, string> arguments)
		{
			PlayerLoopDriver.Reset();
			new GameObject("Automation").AddComponent<CommandExecutor>().Initialize(command, arguments, true);
			PlayerLoopDriver.Run(10);
			Assert.True(PlayerLoopDriver.QuitRequested);
			return PlayerLoopDriver.ExitCode;
		}
	}
}
