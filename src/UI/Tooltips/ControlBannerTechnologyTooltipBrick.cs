/*
 * Shows the technology the current empire is researching in the control banner popup, with its
 * background artwork. When no research is in progress, a "no technology" group is shown instead.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.UI.Renderers;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ControlBannerTechnologyTooltipBrick : TooltipBrick
	{
		[SerializeField]
		private UITransform noTechnologyGroup;

		[SerializeField]
		private UITransform technologyItemGroup;

		[SerializeField]
		private ControlBannerTechnologyPopup_TechnologyItem technologyItem;

		[SerializeField]
		private UIImage artwork;

		public override void Unbind()
		{
			// The nested technology item is unbound before the base class unbinds this brick.
			technologyItem.Unbind();
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			ref TechnologyInfo currentTechnologyInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().CurrentTechnologyInfo;
			// An empty technology definition name means nothing is being researched. In that case
			// only the no-technology group is shown, and the item and artwork are not rebound.
			bool isResearching = !StaticString.IsNullOrEmpty(currentTechnologyInfo.TechnologyDefinitionName);
			if (isResearching)
			{
				technologyItem.Bind(ref currentTechnologyInfo);
				technologyItem.Refresh(ref currentTechnologyInfo, instant: true);
				UIMapper uIMapper = Utils.DataUtils.GetUIMapper(currentTechnologyInfo.TechnologyDefinitionName);
                // Without a UI mapper, the texture becomes UITexture.None and the image component
                // is disabled.
                artwork.Texture = (uIMapper?.GetImage(DataUtils.ImageSize.TechnologyPopupBackground) ?? UITexture.None);
                artwork.enabled = (uIMapper != null);
			}
			noTechnologyGroup.VisibleSelf = !isResearching;
			technologyItemGroup.VisibleSelf = isResearching;
			return true;
		}
	}
}
