// Stand-in for the game's data CostModifierTargetMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CostModifierTargetMapper : Cyrotor.UI.UIMapper
	{
		public string Localization;
	}
}
