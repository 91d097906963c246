/*
 * Contract for the settlement screen: ref access to the last selected settlement info, maximum
 * height, a parent for the right panels, and the toggle states of available and completed
 * constructions. It also cycles to another settlement by a signed delta and handles clicks on
 * constructibles, extensions, empire-wide constructions and constructible actions.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface ISettlementScreen
	{
		ref SettlementScreen.LastSelectedSettlementInfo LastSelectedSettlementInfo { get; }

		float MaximumHeight { get; }

		UITransform RightPanelsParent { get; }

		bool AvailableConstructionsToggleState { get; }

		bool CompletedConstructiblesToggleState { get; }

		void PickAndZoomToNextSettlement(int delta);

		/// <summary>
		/// The buyout action type defaults to ActionType.None. The construction info is passed by
		/// ref, so the callee works on the caller's struct rather than a copy.
		/// </summary>
		void OnAvailableConstructibleClicked(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType = ActionType.None);

		void OnAvailableExtensionClicked(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType = ActionType.None);

		void OnEmpireWideConstructionClicked(ref AvailableConstructionInfo availableConstructionInfo);

		void OnConstructibleActionClicked(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType = ActionType.None);
	}
}
