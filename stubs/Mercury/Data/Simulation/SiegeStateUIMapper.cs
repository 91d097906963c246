// Stand-in for the game's data SiegeStateUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SiegeStateUIMapper : Cyrotor.UI.UIMapper
	{
		public string AttackerRoleTitle;
		public string DefenderRoleTitle;
	}
}
