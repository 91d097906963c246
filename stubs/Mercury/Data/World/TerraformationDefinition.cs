// Stand-in for the game's data TerraformationDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class TerraformationDefinition : Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition
	{
	}
}
