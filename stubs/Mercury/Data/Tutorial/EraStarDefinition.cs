// Stand-in for the game's data EraStarDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class EraStarDefinition : DatatableElement
	{
	}
}
