// Stand-in for the game's data PointOfInterestDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PointOfInterestDefinition : TileDefinition
	{
		public bool IsNaturalModifier;
		public string name;
	}
}
