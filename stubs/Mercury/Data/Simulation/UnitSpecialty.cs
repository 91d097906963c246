// Stand-in for the game's data UnitSpecialty.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitSpecialty : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] AbilityReferences;
	}
}
