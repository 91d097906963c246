// Stand-in for the game's data AirUnitSoundPackDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class AirUnitSoundPackDefinition : DatatableElement
	{
	}
}
