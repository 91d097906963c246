// Stand-in for the world generator's attribute that ties an option field to a game option.
using System;

namespace Cyrotor.Mercury.WorldGenerator
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class GameOptionDescriptorAttribute : Attribute
	{
		public string OverridedName;
	}
}
