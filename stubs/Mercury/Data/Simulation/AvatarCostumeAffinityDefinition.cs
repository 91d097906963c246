// Stand-in for the game's data AvatarCostumeAffinityDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class AvatarCostumeAffinityDefinition
	{
	}
}
