/*
 * Contract for a military-force screen that reacts to input device changes. It keeps sorted and
 * selected unit info lists, selects units by GUID, and exposes its transform and a maximum height.
 */
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IMilitaryForceScreen : IUIInputDeviceDependent
	{
		UITransform UITransform { get; }

		float MaximumHeight { get; }

		ListOfStruct<Cyrotor.Mercury.Interop.UnitInfo> SortedUnitInfos { get; }

		ListOfStruct<Cyrotor.Mercury.Interop.UnitInfo> SelectedUnitInfos { get; }

		void SelectUnit(SimulationEntityGUID unitGUID, bool selected);

		/// <summary>
		/// Looks up a unit's position by GUID; what it returns when the unit is absent is up to the
		/// implementer.
		/// </summary>
		int IndexOfUnitInfo(SimulationEntityGUID unitGUID);

		bool IsUnitSelected(SimulationEntityGUID unitGUID);
	}
}
