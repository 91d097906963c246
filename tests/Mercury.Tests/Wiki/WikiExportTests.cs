/*
 * Runs ExportWikiData end to end through RunPlayer and checks its exit code and log lines for two
 * targets: None, which only logs the per-family counts, and Api, aimed at a closed local port.
 */
using System.Net;
using System.Net.Sockets;
using Mercury.Tests.Automation;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Wiki
{
	/// <summary>
	/// The wiki export, run as the ExportWikiData command from the example's command line.
	/// </summary>
	public class WikiExportTests
	{
		[Fact]
		public void WithNoTargetTheExtractorLogsEachFamilysContracts()
		{
			(int exitCode, string output) = CommandExecutorTests.RunPlayer("-command", "ExportWikiData", "-commandArguments", "target=None");

			Assert.Equal(0, exitCode);
			// Here the counts are 2 faction contracts and 1 unit contract, with none to delete.
			Assert.Contains("[WIKI] FactionWrapper: 2 contracts, 0 to delete.", output);
			Assert.Contains("[WIKI] UnitWrapper: 1 contracts, 0 to delete.", output);
		}

		[Fact]
		public void WithTheApiTargetAWikiServerThatIsNotThereFailsTheCommand()
		{
			// Binding to port 0 gets a free port from the OS, and stopping the listener at once
			// leaves that port closed, so the connection is refused.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			(int exitCode, string output) = CommandExecutorTests.RunPlayer("+Settings/Wiki/EndPoint=http://127.0.0.1:" + port + "/api/", "-command", "ExportWikiData", "-commandArguments", "target=Api");

			// The refused connection surfaces as an exception thrown by the command, which the
			// executor logs and turns into exit code 1.
			Assert.Equal(1, exitCode);
			Assert.Contains("[CommandExecutor] Command threw an exception", output);
			Assert.Contains("HttpRequestException: Connection refused (127.0.0.1:" + port + ")", output);
		}
	}
}
