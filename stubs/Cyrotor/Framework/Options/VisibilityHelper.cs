// Stand-in for the framework's reading of an option's visibility flags.
namespace Cyrotor.Framework.Options
{
	public static class VisibilityHelper
	{
		public static bool IsValid(OptionVisibilityState visibility)
		{
			return (visibility & (OptionVisibilityState.Hidden | OptionVisibilityState.Disabled)) == 0;
		}

		public static bool IsShown(OptionVisibilityState visibility)
		{
			return (visibility & OptionVisibilityState.Hidden) == 0;
		}
	}
}
