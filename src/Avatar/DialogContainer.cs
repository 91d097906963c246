/*
 * Serializable dialog group: a name, an array of variations, a destination attitude, a valid-data
 * count and a switch link flag.
 */
using System;
using Cyrotor.Mercury.Terrain.Avatar;

namespace Cyrotor.Mercury.Avatar
{
	[Serializable]
	public struct DialogContainer
	{
		public string Name;

		public DialogVariation[] Variations;

		public AvatarAnimationAttitude.Enum DestinationAttitude;

		public int ValidDataCount;

		public bool LinkedToSwitch;
	}
}
