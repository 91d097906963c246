/*
 * Contract for a diplomatic panel's lifecycle, with enumerator-based post-load and presentation
 * start, and matching unload and shutdown hooks. It also covers show and hide, refresh, clear,
 * capture of exit input, and tab failure flags computed from a relation summary passed by ref.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public interface IDiplomaticPanel
	{
		float PreferredHeight { get; }

		IEnumerator DoPostLoad();

		void PreUnload();

		bool TryCatchExitInput();

		IEnumerator OnPresentationStarted();

		void OnPresentationShuttingDown();

		UIFailureFlags ComputeTabsFailures(ref DiplomaticRelationSummaryInfo relationSummary);

		void Show(bool instant = false);

		void Hide(bool instant = false);

		void RefreshNow();

		void Clear();
	}
}
