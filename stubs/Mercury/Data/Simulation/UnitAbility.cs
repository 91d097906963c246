// Stand-in for the game's data UnitAbility.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitAbility : OdinDatatableElement
	{
		public DatatableElementReference[] DescriptorReferences = new DatatableElementReference[0];
	}
}
