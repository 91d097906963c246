/*
 * Checks the command-line reader on fixed string arrays: finding a command's value, collecting the
 * key=value pairs after its arguments option, and converting them to typed values, with defaults
 * or ArgumentException for absent or malformed input.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Automation;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Automation
{
	public class ArgumentParserTests
	{
		[Fact]
		public void FindCommandAndArgumentsReadTheCommandLine()
		{
			ArgumentParser parser = new ArgumentParser();
			string[] arguments = { "-batchmode", "-Command", "ExportWikiData", "-commandarguments", "target=out", "delay=2", "-other", "ignored=1" };

			Assert.Equal("ExportWikiData", parser.FindCommand("Command", arguments));
			// "command" finds nothing beside "-Command", yet "Command" below still finds
			// "-commandarguments", so only the arguments option is matched regardless of case; the
			// pair after "-other" is left out of the count of two.
			Assert.Null(parser.FindCommand("command", arguments));
			Dictionary<string, string> found = parser.FindArguments("Command", arguments);
			Assert.Equal(2, found.Count);
			Assert.Equal("out", parser.ParseArgument<string>(found, "target"));
			Assert.Equal(2, parser.ParseArgument<int>(found, "delay"));
			Assert.Equal(0, parser.ParseArgument<int>(found, "missing"));
			Assert.Throws<ArgumentException>(() => parser.ParseArgument<int>(found, "missing", true));
		}

		[Fact]
		public void MalformedOptionsThrow()
		{
			ArgumentParser parser = new ArgumentParser();

			Assert.Throws<ArgumentException>(() => parser.FindCommand("Command", new[] { "-Command" }));
			Assert.Throws<ArgumentException>(() => parser.FindArguments("Command", new[] { "-CommandArguments", "a=b=c" }));
			// The empty item between the commas is skipped, so "1,,2" yields two numbers.
			Assert.Equal(new List<int> { 1, 2 }, parser.ParseArgumentAsList<int>(new Dictionary<string, string> { { "ids", "1,,2" } }, "ids"));
		}
	}
}
