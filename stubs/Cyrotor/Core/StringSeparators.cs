// Stand-in for the framework's shared string separators, reached as String.Separators.
namespace Cyrotor
{
	public static class StringSeparators
	{
		private static readonly char[] separators = new char[] { ' ', '\t', '\r', '\n' };

		extension(string)
		{
			public static char[] Separators
			{
				get
				{
					return StringSeparators.separators;
				}
			}
		}
	}
}
