// Stand-in for the game's data AirUnitSoundPackDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class AirUnitSoundPackDefinition
	{
	}
}
