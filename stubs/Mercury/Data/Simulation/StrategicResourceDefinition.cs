// Stand-in for the game's data StrategicResourceDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class StrategicResourceDefinition : ResourceDefinition
	{
	}
}
