/*
 * Shows one era-star catch-up entry in the empire banner tooltip. Bind stores the definition name,
 * fills the widgets through Refresh and then shows the item; Unbind hides it and clears the name.
 * Refresh hides the item when the info has no definition name. Otherwise it shows an "x N" star
 * count with the unlocked style for levels above zero, and the number of turns left before the
 * threshold is reached.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class EmpireBannerTooltipBrick_EraStarCatchupItem : UIComponent, IEraStarCatchupItem
{
	[SerializeField]
	private UILabel starsCountLabel;

	[SerializeField]
	private UIImage starsCountPicto;

	[SerializeField]
	private UIImage picto;

	[SerializeField]
	private UILabel progressLabel;

	private StaticString eraStarCatchupDefinitionName = StaticString.Empty;

	public StaticString EraStarCatchupDefinitionName => eraStarCatchupDefinitionName;

	public void Bind(ref EraStarCatchupInfo eraStarCatchupInfo)
	{
		eraStarCatchupDefinitionName = eraStarCatchupInfo.EraStarCatchupDefinitionName;
		Refresh(ref eraStarCatchupInfo);
		base.UITransform.VisibleSelf = true;
	}

	public void Unbind()
	{
		base.UITransform.VisibleSelf = false;
		eraStarCatchupDefinitionName = StaticString.Empty;
	}

	public void Refresh(ref EraStarCatchupInfo eraStarCatchupInfo)
	{
		if (StaticString.IsNullOrEmpty(eraStarCatchupInfo.EraStarCatchupDefinitionName))
		{
			base.UITransform.VisibleSelf = false;
			return;
		}
		if (eraStarCatchupInfo.Level > 0)
		{
			// The separator is a no-break space, so the level number stays on the same line as the
			// x.
			starsCountLabel.Text = $"x{'\u00A0'}{eraStarCatchupInfo.Level}";
			starsCountLabel.UITransform.VisibleSelf = true;
			((UIRenderer)starsCountPicto).StyleController.SetAdditionalTags(Utils.GameUtils.EraStars.EraStarUnlockedTag, false);
		}
		else
		{
			starsCountLabel.UITransform.VisibleSelf = false;
			((UIRenderer)starsCountPicto).StyleController.ClearAdditionalTags(false);
		}
		// The remaining points are divided by points per turn and rounded up. For example,
		// threshold 100, score 70 and 8 points per turn give 30 / 8 = 3.75, which becomes 4 turns.
		// With zero or negative points per turn the result is -1, and the label is hidden below.
		int turnsLeft = ((eraStarCatchupInfo.PointsPerTurn > 0) ? ((int)FixedPoint.Ceiling((eraStarCatchupInfo.Threshold - eraStarCatchupInfo.Score) / eraStarCatchupInfo.PointsPerTurn)) : (-1));
		progressLabel.Text = Utils.FormatUtils.FormatDuration(turnsLeft, true);
		progressLabel.UITransform.VisibleSelf = turnsLeft >= 0;
		// The picto is chosen from the definition's UI mapper and the current level, so it changes
		// as the level rises.
		UIMapper uIMapper = Utils.DataUtils.GetUIMapper(eraStarCatchupInfo.EraStarCatchupDefinitionName);
		((UIAbstractImage)picto).Texture = Utils.GameUtils.EraStars.FindPicto(uIMapper, eraStarCatchupInfo.Level);
	}
}
