// Stand-in for the game's data GameDifficultyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class GameDifficultyDefinition : Cyrotor.Mercury.Data.DatatableElementWithByteKey
	{
	}
}
