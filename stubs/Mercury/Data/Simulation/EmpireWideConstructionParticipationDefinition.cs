// Stand-in for the game's data EmpireWideConstructionParticipationDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireWideConstructionParticipationDefinition : ConstructibleDefinition
	{
		public Cyrotor.Framework.DatatableElementReference EmpireWideConstructionReference;
	}
}
