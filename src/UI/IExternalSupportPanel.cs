/*
 * Contract for a panel that selects and unselects unit toggle items within a unit collection
 * identified by GUID. It reports whether Ctrl or Shift behaviours are active and refreshes its
 * expand toggle.
 */
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	public interface IExternalSupportPanel
	{
		bool IsCtrlBehaviorActivated { get; }

		bool IsShiftBehaviorActivated { get; }

		void SelectUnitItem(UnitItem_Toggle unitItem, SimulationEntityGUID unitCollectionGUID);

		void UnselectUnitItem(UnitItem_Toggle unitItem, SimulationEntityGUID unitCollectionGUID);

		void UnselectAll(SimulationEntityGUID unitCollectionGUID);

		void RefreshExpandToggle();
	}
}
