// Stand-in for the framework's string builder helpers.
using System.Text;

namespace Cyrotor.Extensions
{
	public static class StringBuilderExtensions
	{
		public static StringBuilder AppendInNewLine(this StringBuilder builder, string value, string newLine = "\n")
		{
			if (builder.Length > 0)
			{
				builder.Append(newLine);
			}
			return builder.Append(value);
		}
	}
}
