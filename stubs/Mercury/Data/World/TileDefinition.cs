// Stand-in for the game's data TileDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class TileDefinition : OdinDatatableElement
	{
	}
}
