// Stand-in for the game's data AvatarCostumeAffinityDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class AvatarCostumeAffinityDefinition : Cyrotor.Mercury.Data.DatatableElementWithByteKey
	{
	}
}
