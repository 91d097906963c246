// Stand-in for the game's data CostModifierDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CostModifierDefinition : OdinDatatableElement
	{
	}
}
