// Stand-in for the command line parser's multi-value option attribute.
using System;

namespace CommandLine
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class OptionArrayAttribute : BaseOptionAttribute
	{
		public OptionArrayAttribute(string longName) : base(null, longName)
		{
		}

		public OptionArrayAttribute(char shortName, string longName) : base(shortName, longName)
		{
		}
	}
}
