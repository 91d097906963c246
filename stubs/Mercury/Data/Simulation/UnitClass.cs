// Stand-in for the game's data UnitClass.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitClass : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] AllAbilityReferences;
	}
}
