// Stand-in for the game's data PublicOrderEffectDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class PublicOrderEffectDefinition
	{
	}
}
