// Stand-in for the game's world generator attribute that ties an option field to a game option.
using System;

namespace Cyrotor.Mercury.WorldGenerator
{
	[AttributeUsage(AttributeTargets.Field)]
	public class GameOptionDescriptorAttribute : Attribute
	{
		public string OverridedName;
	}
}
