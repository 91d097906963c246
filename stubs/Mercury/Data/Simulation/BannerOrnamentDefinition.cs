// Stand-in for the game's data BannerOrnamentDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class BannerOrnamentDefinition : DatatableElement
	{
	}
}
