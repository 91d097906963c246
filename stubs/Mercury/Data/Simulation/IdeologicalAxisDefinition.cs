// Stand-in for the game's data IdeologicalAxisDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalAxisDefinition : OdinDatatableElement
	{
		public int MaxValue;
		public int MinValue;
		public Cyrotor.Mercury.Data.Simulation.IdeologicalOrientationDefinition[] Orientations;

		public int GetOrientationIndex(object arg0)
		{
			return default;
		}
	}
}
