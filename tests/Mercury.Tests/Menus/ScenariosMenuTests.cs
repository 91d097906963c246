using System.Diagnostics;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	public class ScenariosMenuTests
	{
		/// <summary>
		/// The game started with --press (the command line is the process's own, so the example's player is started as
		/// a program) shows the scenarios menu in place of the main menu.
		/// </summary>
		[Fact]
		public void ThePressOptionShowsTheScenariosMenu()
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = System.AppContext.BaseDirectory,
			};
			foreach (string argument in new[] { typeof(Mercury.Player.Program).Assembly.Location, "game", "--frames", "1800", "--press", "+Settings/Devices/LogitechGSDK=false", "+Player/FTUXDone=true", "+Player/FTUXDoneRegistryVersion=1" })
			{
				start.ArgumentList.Add(argument);
			}

			string output;
			using (Process process = Process.Start(start))
			{
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				output += error.Result;
			}

			Assert.Contains("[Player] Runtime state: RuntimeState_OutGame", output);
			string shown = output.Substring(output.IndexOf("[Player] Windows shown:"));
			Assert.Contains("ScenariosMenuScreen", shown);
			Assert.DoesNotContain("MainMenuScreen", shown);
		}
	}
}
