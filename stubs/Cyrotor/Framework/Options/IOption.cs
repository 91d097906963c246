// Stand-in for the framework's option contract.
namespace Cyrotor.Framework.Options
{
	public interface IOption<T> where T : OptionDefinition
	{
		T OptionDefinition { get; }

		string CurrentValue { get; }

		OptionState CurrentState { get; }

		int CurrentStateIndex { get; }

		int StatesCount { get; }

		bool IsNull { get; }

		bool SetValue(string value, bool checkVisibility, bool silent);
	}
}
