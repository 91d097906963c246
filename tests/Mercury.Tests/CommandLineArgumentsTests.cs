/*
 * Parses one launch line with the command-line library's default parser into a fresh
 * CommandLineArguments, then checks each bound option and the defaults of the options left out.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests
{
	public class CommandLineArgumentsTests
	{
		[Fact]
		public void TheLaunchOptionsBindAsTheApplicationParsesThem()
		{
			CommandLineArguments arguments = new CommandLineArguments();
			// Holds an option that no setting binds, and options whose values run on until the
			// next option: -m takes two module names and --forceanalytics takes the last two
			// words.
			string[] commandLine = { "Mercury.exe", "--novideo", "--noregistry", "-m", "Base", "community:/Mod", "--loadgame", "Save 1", "--unknown", "--forceanalytics", "ai", "autotest" };

			Assert.True(CommandLine.Parser.Default.ParseArguments(commandLine, arguments));
			Assert.True(arguments.NoVideo);
			Assert.True(arguments.NoRegistry);
			Assert.Equal(new[] { "Base", "community:/Mod" }, arguments.RuntimeModuleNames);
			Assert.Equal("Save 1", arguments.LoadGame);
			Assert.Equal(new[] { "ai", "autotest" }, arguments.ForceAnalytics);
			Assert.False(arguments.NoAnalytics);
			Assert.False(arguments.LoadLatest);
			Assert.Null(arguments.DownloadableContent);
			Assert.Equal(NetworkIdentifier.Zero, arguments.ConnectLobby);
		}
	}
}
