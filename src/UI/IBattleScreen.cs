/*
 * Contract for a battle screen: the current presentation battle, the selected contender, and
 * damage previews. Events are raised when the battle reference or the action preview changes.
 */
using System;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	public interface IBattleScreen
	{
		event Action<PresentationBattle> PresentationBattleReferenceChanged;

		event Action BattleActionPreviewChanged;

		PresentationBattle PresentationBattle { get; }

		int SelectedBattleContenderIndex { get; }

		int PreviewDamageResultsCount { get; }

		/// <summary>
		/// Writes into the caller's DamageResult through the ref parameter for the given unit GUID,
		/// and returns nothing.
		/// </summary>
		void FillPreviewResultFor(SimulationEntityGUID battleUnitGuid, ref DamageResult result);

		ref PresentationBattleContender GetSelectedPresentationBattleContender();

		void SelectBattleContender(int empireIndex);
	}
}
