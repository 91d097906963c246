// Stand-in for the game's data OptionConstraint.
using Cyrotor.Framework.Options;

namespace Cyrotor.Mercury.Data.GameOptions
{
	public class OptionConstraint
	{
		public enum Operators
		{
			None = 0,
			And = 1,
			Or = 2,
		}

		public Condition[] Conditions = new Condition[0];
		public Consequence[] Consequences = new Consequence[0];
		public Operators Operator;

		public static bool CheckCondition<T>(Condition condition, IOptionsProvider<T> optionsProvider) where T : OptionDefinition
		{
			if (condition == null || optionsProvider == null)
			{
				return false;
			}
			IOption<T> option = optionsProvider.GetOption(condition.OtherOptionName);
			return option != null && option.CurrentValue == condition.Value;
		}

		public class Condition
		{
			public string OtherOptionName;
			public string Value;
		}

		public class Consequence
		{
			public string Value;
			public OptionVisibilityState Visibility;
		}
	}
}
