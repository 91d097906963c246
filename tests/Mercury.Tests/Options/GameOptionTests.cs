/*
 * Builds a GameOption from a randomizable definition with the states Small, Large and Random,
 * varying only RandomState. With no RandomState, GameOption.RandomValue is the random marker and
 * the option stores no value. With RandomState set to "Random", only that state name means random,
 * and the generic marker is refused.
 */
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Options;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Options
{
	public class GameOptionTests
	{
		[Fact]
		public void WithoutARandomStateRandomIsKeptAsNoValue()
		{
			GameOption option = new GameOption(GameOptionTests.Definition(null));

			Assert.True(option.CanBeNull);
			Assert.True(option.IsRandomValue(GameOption.RandomValue));
			Assert.True(option.SetValue(GameOption.RandomValue, false, true));
			Assert.True(option.IsRandom);
			Assert.True(option.IsNull);
			Assert.False(option.IsValueResolved);

			// Setting a real state ends the random choice and resolves the value.
			Assert.True(option.SetValue("Large", false, true));
			Assert.False(option.IsRandom);
			Assert.True(option.IsValueResolved);
			Assert.True((option.GetOptionVisibility() & OptionVisibilityState.Hosting) != 0);
		}

		[Fact]
		public void WithARandomStateOnlyItsNameMeansRandom()
		{
			GameOption option = new GameOption(GameOptionTests.Definition("Random"));

			Assert.False(option.CanBeNull);
			Assert.False(option.IsRandomValue(GameOption.RandomValue));
			Assert.False(option.SetValue(GameOption.RandomValue, false, true));
			Assert.True(option.SetValue("Random", false, true));
			Assert.True(option.IsRandom);
			// The state name is kept as the current value, yet it still counts as unresolved.
			Assert.Equal("Random", option.CurrentValue);
			Assert.False(option.IsValueResolved);
		}

		private static GameOptionDefinition Definition(string randomState)
		{
			return new GameOptionDefinition
			{
				States = new[] { new OptionState("Small"), new OptionState("Large"), new OptionState("Random") },
				Default = "Small",
				CanBeRandomized = true,
				RandomState = randomState,
			};
		}
	}
}
