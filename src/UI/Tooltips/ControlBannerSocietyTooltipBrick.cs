/*
 * Builds the control banner's society popup from two sources. The stability and civics panel is
 * refreshed synchronously in TryBind. The count of territories under influence comes from a
 * RequestControlBannerSocietyTooltip: TryBindRequest fills its CultureIndex, and BindRequestedData
 * renders the count it returns.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ControlBannerSocietyTooltipBrick : RequestAsyncTooltipBrick<RequestControlBannerSocietyTooltip>
	{
		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel territoriesCountLabel;

		[SerializeField]
		private ControlBannerSocietyPopup_StabilityAndCivicsGroup stabilityAndCivicsGroup;

		public override float PreferedWidth => UITransform.Width;

		protected override bool TryBind(string message, object target, object context)
		{
			// The civics panel is shown and refreshed only when the scenario enables civics;
			// otherwise it is hidden and left as it was.
			stabilityAndCivicsGroup.UITransform.VisibleSelf = ScenarioUtils.AreCivicsEnabled;
			if (stabilityAndCivicsGroup.UITransform.VisibleSelf)
			{
				stabilityAndCivicsGroup.Refresh();
			}
			return true;
		}

		protected override bool TryBindRequest(string message, object target, object context, RequestControlBannerSocietyTooltip request)
		{
			// The request carries the current empire's index in its CultureIndex field.
			request.CultureIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			return true;
		}

		protected override bool BindRequestedData(RequestControlBannerSocietyTooltip request)
		{
			int numberOfTerritoriesUnderInfluence = request.NumberOfTerritoriesUnderInfluence;
			// The count is passed both as formatted text and as its integer value. An interpolated
			// English sentence is also handed to Translate.
			territoriesCountLabel.Text = Utils.TextUtils.StartLocalize("%SocietyPopupInfluencedTerritoriesCountTitle").AddParam(Utils.FormatUtils.FormatAmount(numberOfTerritoriesUnderInfluence), numberOfTerritoriesUnderInfluence, true).Translate($"Your Empire influences <b>{numberOfTerritoriesUnderInfluence}</b> [Territory] Territories.");
			return true;
		}
	}
}
