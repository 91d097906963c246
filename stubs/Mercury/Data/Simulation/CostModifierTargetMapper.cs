// Stand-in for the game's data CostModifierTargetMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CostModifierTargetMapper : OdinDatatableElement
	{
		public string Localization;
	}
}
