// Stand-in for the game's data BreakdownSourceMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class BreakdownSourceMapper : OdinDatatableElement
	{
		public string Localization;
	}
}
