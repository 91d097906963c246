// Stand-in for the game's data LandmarkDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class LandmarkDefinition : DatatableElement
	{
	}
}
