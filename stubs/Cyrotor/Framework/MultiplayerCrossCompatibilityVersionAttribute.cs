// Stand-in for the framework's assembly attribute naming the multiplayer compatibility hash.
using System;

namespace Cyrotor.Framework
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public class MultiplayerCrossCompatibilityVersionAttribute : Attribute
	{
		public MultiplayerCrossCompatibilityVersionAttribute(string hash)
		{
			this.Hash = hash;
		}

		public string Hash { get; }
	}
}
