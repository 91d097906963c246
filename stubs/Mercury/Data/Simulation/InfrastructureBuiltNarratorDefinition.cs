// Stand-in for the game's data InfrastructureBuiltNarratorDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class InfrastructureBuiltNarratorDefinition : OdinDatatableElement
	{
		public Cyrotor.Wwise.Audio.AudioEventHandleReference AudioEventHandleReference;
		public Cyrotor.Framework.DatatableElementReference ImprovementDefinition;
	}
}
