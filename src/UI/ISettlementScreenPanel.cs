/*
 * Contract for a settlement screen panel: post-load with its owning screen, unload and
 * presentation hooks, a show check and binding against a settlement snapshot passed by value,
 * visibility updates, and dirty marking.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
	public interface ISettlementScreenPanel
	{
		bool Shown { get; }

		void PostLoad(ISettlementScreen settlementScreen);

		void PreUnload();

		void OnPresentationStarted();

		void OnPresentationShuttingDown();

		bool ShouldBeShown(SettlementCursorSnapshot.Data settlementData);

		void UpdateVisibility(bool visibility, bool instant = false);

		void Bind(SettlementCursorSnapshot.Data settlementData);

		void Unbind();

		void Dirtyfy();
	}
}
