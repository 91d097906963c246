// Stand-in for the framework's reading of an option's visibility state.
namespace Cyrotor.Framework.Options
{
	public static class VisibilityHelper
	{
		public static bool IsShown(OptionVisibilityState state)
		{
			return (state & OptionVisibilityState.Hidden) == 0;
		}

		public static bool IsValid(OptionVisibilityState state)
		{
			return (state & (OptionVisibilityState.Hidden | OptionVisibilityState.Disabled)) == 0;
		}
	}
}
