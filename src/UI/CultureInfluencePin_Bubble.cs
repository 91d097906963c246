/*
 * Bubble that shows a contesting empire's progress toward converting a territory, as localized
 * text and a gauge tinted in that empire's secondary colour.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class CultureInfluencePin_Bubble : UIShowable
	{
		[SerializeField]
		private UILabel conversionDescription;

		[SerializeField]
		private LinearGauge conversionGauge;

		/// <summary>
		/// Returns false and leaves the widgets untouched when there is no contestant (negative
		/// index); otherwise it fills them and returns true.
		/// </summary>
		public bool RefreshContestant(ref TerritoryBeliefInfo beliefInfo)
		{
			if (beliefInfo.ContestantBeliefIndex < 0)
			{
				return false;
			}
			string empireName = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireName(beliefInfo.ContestantBeliefIndex, EmpireColor.Secondary, false, false);
			conversionDescription.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%CultureInfluencePinPanelTerritoryConversionDetail", empireName, (float)beliefInfo.NumberOfTurnBeforeConversion);
			// The gauge shows the elapsed fraction, so 2 turns left of 5 gives 1 - 2/5 = 0.6; a
			// conversion length of zero shows a full gauge instead of dividing by zero.
			conversionGauge.MainValue = ((beliefInfo.NumberOfTurnForConversion != 0) ? (1f - (float)beliefInfo.NumberOfTurnBeforeConversion / (float)beliefInfo.NumberOfTurnForConversion) : 1f);
			conversionGauge.MainBarColor = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireColor(beliefInfo.ContestantBeliefIndex, EmpireColor.Secondary, false);
			return true;
		}
	}
}
