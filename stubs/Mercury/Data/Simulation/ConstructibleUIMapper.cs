// Stand-in for the game's data ConstructibleUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleUIMapper : Cyrotor.UI.UIMapper
	{
		public int SortPriority;
	}
}
