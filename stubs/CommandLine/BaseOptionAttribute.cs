// Stand-in for the command line parser's option attribute base.
using System;

namespace CommandLine
{
	/// <summary>
	/// Holds option names and settings that Parser reads.
	/// </summary>
	public abstract class BaseOptionAttribute : Attribute
	{
		protected BaseOptionAttribute(char? shortName, string longName)
		{
			this.ShortName = shortName;
			this.LongName = longName;
		}

		public char? ShortName { get; }

		public string LongName { get; }

		public bool Required { get; set; }

		public string HelpText { get; set; }

		public object DefaultValue { get; set; }

		public string MetaValue { get; set; }
	}
}
