// Stand-in for the game's data IdeologicalOrientationDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalOrientationDefinition : OdinDatatableElement
	{
		public int MaxValue;
		public int MinValue;
		public Cyrotor.Mercury.Data.Simulation.IdeologicalSectionDefinition[] Sections;
	}
}
