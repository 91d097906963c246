/*
 * Fills the control banner's religion popup. It refreshes the local religion overview, reformation
 * and next-tenet sub-panels, then shows the atheism and secularism groups according to the current
 * empire's flags.
 */
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ControlBannerReligionTooltipBrick : TooltipBrick
	{
		[SerializeField]
		private ControlBannerReligionPopup_LocalReligionOverview localReligionOverview;

		[SerializeField]
		private ControlBannerReligionPopup_NextReligionTenetGroup nextTenetGroup;

		[SerializeField]
		private ControlBannerReligionPopup_ReformationGroup reformationGroup;

		[SerializeField]
		private Cyrotor.UI.UITransform atheismGroup;

		[SerializeField]
		private Cyrotor.UI.UITransform secularismGroup;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel instructions;

		/// <summary>
		/// The preferred width is the brick's own laid-out width.
		/// </summary>
		public override float PreferedWidth => UITransform.Width;

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
                return false;
			}
			localReligionOverview.Refresh();
			reformationGroup.Refresh();
			nextTenetGroup.Refresh();
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			// Each group is visible when its bit is set in MiscFlags, so both groups can appear at
			// once. The instructions label receives a localization key rather than finished text.
			atheismGroup.VisibleSelf = (empireInfo.MiscFlags & MajorEmpireMiscFlags.Atheist) != 0;
			secularismGroup.VisibleSelf = (empireInfo.MiscFlags & MajorEmpireMiscFlags.Secularist) != 0;
			instructions.Text = "%ControlBannerReligionPopupInstruction";
			return true;
		}
	}
}
