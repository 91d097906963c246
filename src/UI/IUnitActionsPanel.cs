/*
 * Generic unit actions panel that post-loads with a military-force screen client and a tooltip
 * anchor, binds and unbinds, and refreshes its actions from data plus the selected unit infos,
 * which are structs carrying simulation GUIDs.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IUnitActionsPanel<TData, TUnitInfo> where TUnitInfo : struct, IInfoWithSimulationEntityGUID
	{
		UITransform UITransform { get; }

		void PostLoad(IMilitaryForceScreen client, UITransform tooltipAnchor);

		void PreUnload();

		void Bind();

		void Unbind();

		void RefreshActions(TData data, ListOfStruct<TUnitInfo> selectedUnitInfos);
	}
}
