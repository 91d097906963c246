// Stand-in for the framework's helpers that turn text into static strings.
namespace Cyrotor
{
	public static class StaticStringExtensions
	{
		public static StaticString[] ToStaticStrings(this string[] values)
		{
			if (values == null)
			{
				return null;
			}
			StaticString[] staticStrings = new StaticString[values.Length];
			for (int index = 0; index < values.Length; index++)
			{
				staticStrings[index] = new StaticString(values[index]);
			}
			return staticStrings;
		}
	}
}
