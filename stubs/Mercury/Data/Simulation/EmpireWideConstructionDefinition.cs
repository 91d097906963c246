// Stand-in for the game's data EmpireWideConstructionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireWideConstructionDefinition : DatatableElement
	{
		public Cyrotor.StaticString ParticipationDefinitionName;
	}
}
