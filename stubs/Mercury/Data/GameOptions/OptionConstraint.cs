// Stand-in for the game's data OptionConstraint.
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

		public dynamic Conditions;
		public dynamic Consequences;
		public Operators Operator;

		public static bool CheckCondition(object arg0, object arg1)
		{
			return default;
		}
	}
}
