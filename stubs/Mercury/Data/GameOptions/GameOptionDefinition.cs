// Stand-in for the game's data GameOptionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.GameOptions
{
	public class GameOptionDefinition : DatatableElement
	{
	}
}
