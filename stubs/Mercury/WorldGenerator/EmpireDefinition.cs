// Stand-in for the game's world generator empire entry.
using Cyrotor;

namespace Cyrotor.Mercury.WorldGenerator
{
	public class EmpireDefinition
	{
		public int Id;

		public StaticString Name;
	}
}
