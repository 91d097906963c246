// Stand-in for the framework's provider of the options a constraint is checked against.
namespace Cyrotor.Framework.Options
{
	public interface IOptionsProvider<T> where T : OptionDefinition
	{
		IOption<T> GetOption(StaticString optionName);
	}
}
