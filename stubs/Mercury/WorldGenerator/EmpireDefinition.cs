// Stand-in for the world generator's description of an empire to place.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class EmpireDefinition
	{
		public int Id;
		public string Name;
	}
}
