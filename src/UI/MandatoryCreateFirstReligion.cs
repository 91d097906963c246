/*
 * Flags that the local empire must found a religion, and on activation shows the create-religion
 * window as an intrusive display. Every game-snapshot change triggers Refresh, and RefreshData
 * reports true while the current empire's flags carry PendingFoundReligionOver.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryCreateFirstReligion : Mandatory
	{
		public override int Priority => 10;

		public override void Activate()
		{
			RequestExtraordinaryDisplay();
		}

		public override IIntrusiveWindow GetIntrusiveWindow()
		{
			return WindowsUtils.GetWindow<CreateReligionWindow>();
		}
		
		protected override void RegisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= Refresh;
		}

		protected override bool RefreshData()
		{
			EmpireInfo empireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
			
			// Bit test that is true whenever this one flag is set, whatever the other bits hold.
			return (empireInfo.MiscFlags & EmpireInfo.Misc.PendingFoundReligionOver) != 0;
		}
	}
}
