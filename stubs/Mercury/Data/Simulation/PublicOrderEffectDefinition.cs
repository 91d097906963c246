// Stand-in for the game's data PublicOrderEffectDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class PublicOrderEffectDefinition : OdinDatatableElement
	{
		public int PublicOrderRangeMax;
		public int PublicOrderRangeMin;
	}
}
