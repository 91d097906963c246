// Stand-in for the framework's plugin assembly loading and its type white list.
using System;

namespace Cyrotor.Framework
{
	public static class AssemblyPlugin
	{
		public static AssemblyValidator AssemblyValidator { get; set; }
	}

	public class AssemblyValidator
	{
		public AssemblyValidator(CheckMethod checkMethod, string[] patterns)
		{
			this.Method = checkMethod;
			this.Patterns = patterns ?? new string[0];
		}

		public enum CheckMethod
		{
			None,
			WhiteListings,
			BlackListings
		}

		public CheckMethod Method { get; }

		public string[] Patterns { get; }

		public bool IsAllowed(string typeName)
		{
			if (this.Method == CheckMethod.None || string.IsNullOrEmpty(typeName))
			{
				return true;
			}
			bool matched = false;
			foreach (string pattern in this.Patterns)
			{
				if (pattern.EndsWith("*", StringComparison.Ordinal) ? typeName.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.Ordinal) : typeName == pattern)
				{
					matched = true;
					break;
				}
			}
			return this.Method == CheckMethod.WhiteListings ? matched : !matched;
		}
	}
}
