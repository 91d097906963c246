/*
 * Culture variant of the belief influence strength pin. The border takes the empire's secondary
 * colour, and the tooltip gives the empire name, its strength on the territory, this influence
 * value and the activate-or-select symbol. Clicking the pin selects its territory on the society
 * cursor.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using static Cyrotor.Mercury.Interop.BaseBeliefSnapshotData;
using static Cyrotor.Mercury.Interop.SocietyCursorSnapshot;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class CultureInfluenceStrengthPin : BeliefInfluenceStrengthPin
	{
		protected override Color GetBorderColor(ref InfluenceStrength data)
		{
			return GameUtils.GetEmpireColor(data.BeliefIndex, EmpireColor.Secondary, false);
		}

		protected override string TranslateTooltip(ref InfluenceStrength presentationInfo)
		{
			Color empireColor = GameUtils.GetEmpireColor(presentationInfo.BeliefIndex, EmpireColor.Secondary, false);
			string empireName = GameUtils.GetEmpireName(presentationInfo.BeliefIndex, EmpireColor.Secondary, false, false);
			// PresentationInfoIndex is used as the territory index here and again in OnClicked.
			FixedPoint territoryBeliefStrengthFor = Snapshots.SocietyCursorSnapshot.PresentationData.GetTerritoryBeliefStrengthFor(this.PresentationInfoIndex, presentationInfo.BeliefIndex);
			// Both amounts are formatted rounded to whole numbers.
			string territoryStrength = FormatUtils.FormatAmount(territoryBeliefStrengthFor, false, Rounding.Integer, false, 0, false);
			FixedPoint value = presentationInfo.Value;
			string influenceStrength = FormatUtils.FormatAmount(value, false, Rounding.Integer, false, 0, false);
			// Four parameters are reserved up front and added in this order: name, territory
			// strength, influence strength, input symbol.
			return TextUtils.StartLocalize("%CultureInfluenceStrengthPinDescription", 4u).AddParam(empireName, false).AddParam(territoryStrength, false).AddParam(influenceStrength, false)
				.AddParam(InputUtils.GetActivateOrSelectSymbol(), false)
				.FormatAllParamsAsVariables()
				.Translate(null);
		}

		protected override void OnClicked()
		{
			(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as SocietyCursor).SetSelectedTerritoryIndex(this.PresentationInfoIndex);
		}
	}
}
