// Stand-in for the game's data CuriosityDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CuriosityDefinition : Cyrotor.Mercury.Data.Simulation.CollectibleDefinition
	{
		public bool IsObsolete;
		public string name;
	}
}
