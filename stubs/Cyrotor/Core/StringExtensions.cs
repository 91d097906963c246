// Stand-in for the framework's string helpers.
using System.Globalization;

namespace Cyrotor
{
	public static class StringExtensions
	{
		public static string Format(this string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}
}
