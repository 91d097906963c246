/*
 * Specializes the military force unit management panel for squadron cursor snapshot data.
 */
namespace Cyrotor.Mercury.UI
{
	public class SquadronScreen_UnitManagementPanel : MilitaryForceUnitManagementPanel<Cyrotor.Mercury.Interop.SquadronCursorSnapshot.Data>
	{
		public SquadronScreen_UnitManagementPanel()
		{
		}
	}
}
