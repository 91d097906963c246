// Stand-in for the game's data NarratorMapDefinitionTable.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorMapDefinitionTable : OdinDatatableElement
	{
		public NarratorMapDefinitionTableElement[] Definitions = new NarratorMapDefinitionTableElement[0];
	}
}
