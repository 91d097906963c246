/*
 * Checks Runtime.CheckRuntimeModuleName: when a name is accepted, the message returns the bare
 * module name; otherwise it explains the refusal.
 */
using Xunit;
using Assert = Xunit.Assert;
using MercuryRuntime = Cyrotor.Mercury.Runtime.Runtime;

namespace Mercury.Tests.Runtime
{
	public class RuntimeTests
	{
		[Fact]
		public void ModuleNamesWithoutAffixOrWithAKnownFolderAffixAreAccepted()
		{
			Assert.True(MercuryRuntime.CheckRuntimeModuleName("Mod_1", out string message, out _));
			Assert.Equal("Mod_1", message);
			// Known affixes are stripped from the returned name, while hyphens and underscores are
			// kept.
			Assert.True(MercuryRuntime.CheckRuntimeModuleName("public:/Mod_1", out message, out _));
			Assert.Equal("Mod_1", message);
			Assert.True(MercuryRuntime.CheckRuntimeModuleName("community:/Mod-2", out message, out _));
			Assert.Equal("Mod-2", message);
		}

		[Fact]
		public void UnknownAffixesAndInvalidNamesAreRefused()
		{
			Assert.False(MercuryRuntime.CheckRuntimeModuleName("steam:/Mod", out string message, out string replacement));
			Assert.Contains("steam:/", message);
			Assert.Null(replacement);

			// A space makes the name invalid, and the suggested replacement swaps it for an
			// underscore; an unknown affix gets no replacement.
			Assert.False(MercuryRuntime.CheckRuntimeModuleName("community:/My Mod", out message, out replacement));
			Assert.Equal("My_Mod", replacement);
		}
	}
}
