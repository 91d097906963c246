// Stand-in for the game's data LuxuryResourceDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class LuxuryResourceDefinition : ResourceDefinition
	{
		public int ResourceType;
	}
}
