/*
 * Fills in the religion-specific parts of a belief influence strength pin: the border color for
 * the belief's religion, a localized tooltip, and a click action. The click tells the religion
 * cursor which territory this pin stands for.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ReligionInfluenceStrengthPin : BeliefInfluenceStrengthPin
	{
		protected override Color GetBorderColor(ref BaseBeliefSnapshotData.InfluenceStrength presentationInfo)
		{
			return Utils.GameUtils.Religion.FindColor(presentationInfo.BeliefIndex);
		}

		/// <summary>
		/// The localized text takes the territory's strength for this belief from the religion
		/// cursor snapshot, then this pin's own value, then the activate or select input symbol.
		/// </summary>
		protected override string TranslateTooltip(ref BaseBeliefSnapshotData.InfluenceStrength presentationInfo)
		{
			return TextUtils.Localize("%ReligionInfluenceStrengthPinDescription", Cyrotor.Mercury.FixedPointExtension.Format(Snapshots.ReligionCursorSnapshot.PresentationData.GetTerritoryBeliefStrengthFor(this.PresentationInfoIndex, presentationInfo.BeliefIndex)), Cyrotor.Mercury.FixedPointExtension.Format(presentationInfo.Value), InputUtils.GetActivateOrSelectSymbol(), true, true, false);
		}

		/// <summary>
		/// The pin's index is passed to the cursor as the selected territory index.
		/// </summary>
		protected override void OnClicked()
		{
			(Presentation.Presentation.PresentationCursorController.CurrentCursor as ReligionCursor).SetSelectedTerritoryIndex(this.PresentationInfoIndex);
		}
	}
}
