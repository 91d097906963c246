// Stand-in for the game's data ConstructibleUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleUIMapper : Cyrotor.UI.UIMapper
	{
		public string Description;
		public dynamic SortPriority;
		public string Title;
	}
}
