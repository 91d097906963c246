/*
 * Starts the example player as a separate dotnet process for each command, then checks its exit
 * code and its combined output. Each RunPlayer call makes a fresh process, so the tests share no
 * state.
 */
using System.Diagnostics;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Automation
{
	/// <summary>
	/// The runtime commands, named on the example program's command line.
	/// </summary>
	public class CommandExecutorTests
	{
		[Fact]
		public void DoNothingExitsWithZeroAfterItsDelay()
		{
			Stopwatch clock = Stopwatch.StartNew();
			(int exitCode, string output) = CommandExecutorTests.RunPlayer("-command", "DoNothing", "-commandArguments", "exitDelay=2");

			Assert.Equal(0, exitCode);
			// The clock spans process startup too, so this proves only that the run lasted at
			// least the requested 2 seconds.
			Assert.True(clock.Elapsed.TotalSeconds >= 2);
			Assert.Contains("[CommandExecutor] Exiting after command completion", output);
		}

		[Fact]
		public void AFailingOrUnknownCommandIsReportedAndExitsWithOne()
		{
			(int exitCode, string output) = CommandExecutorTests.RunPlayer("-command", "Exception", "-commandArguments", "delay=0");
			Assert.Equal(1, exitCode);
			Assert.Contains("[CommandExecutor] Command threw an exception", output);
			Assert.Contains("ApplicationException", output);

			(exitCode, output) = CommandExecutorTests.RunPlayer("-command", "Unknown");
			Assert.Equal(1, exitCode);
			Assert.Contains("Unknown command: 'Unknown'", output);
		}

		[Fact]
		public void TheCrashCommandEndsTheProcessAsACrashDoes()
		{
			(int exitCode, string output) = CommandExecutorTests.RunPlayer("-command", "Crash", "-commandArguments", "crashType=AccessViolation");
			// Ruling out both 0 and 1, the code that a failing or unknown command gives above,
			// tells a crash apart from an ordinary failure.
			Assert.NotEqual(0, exitCode);
			Assert.NotEqual(1, exitCode);
			Assert.Contains("ForceCrash(AccessViolation)", output);
			Assert.DoesNotContain("[CommandExecutor] Exiting after command completion", output);
		}

		/// <summary>
		/// Starts the example's game with those options (and without the user's registry, which it leaves as it is) and
		/// returns its exit code and what it wrote.
		/// </summary>
		internal static (int, string) RunPlayer(params string[] options)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = System.AppContext.BaseDirectory,
			};
			start.ArgumentList.Add(typeof(Mercury.Player.Program).Assembly.Location);
			start.ArgumentList.Add("game");
			start.ArgumentList.Add("--frames");
			start.ArgumentList.Add("6000");
			start.ArgumentList.Add("--noregistry");
			start.ArgumentList.Add("+Settings/Devices/LogitechGSDK=false");
			foreach (string option in options)
			{
				start.ArgumentList.Add(option);
			}

			using (Process process = Process.Start(start))
			{
				// Reading stderr asynchronously while stdout is read to its end keeps either pipe
				// from filling and stalling the child.
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				// Error text is appended after all output, not interleaved, so only substrings can
				// be checked.
				return (process.ExitCode, output + error.Result);
			}
		}
	}
}
