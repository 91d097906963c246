// Stand-in for the command line parser's single-value option attribute.
using System;

namespace CommandLine
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class OptionAttribute : BaseOptionAttribute
	{
		public OptionAttribute(string longName) : base(null, longName)
		{
		}

		public OptionAttribute(char shortName) : base(shortName, null)
		{
		}

		public OptionAttribute(char shortName, string longName) : base(shortName, longName)
		{
		}
	}
}
