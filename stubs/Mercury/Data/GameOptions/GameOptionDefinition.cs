// Stand-in for the game's data GameOptionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.GameOptions
{
	public class GameOptionDefinition : DatatableElement
	{
		public string Default;
		public string RandomState;
		public dynamic States;
	}
}
