/*
 * Displays one era star entry as a picto chosen by level, a one-line progress text, and a star row
 * or a ratio label. The star row has one image per threshold, with the first Level of them styled
 * unlocked; the ratio label replaces it when the table has fewer star images than thresholds. Load
 * collects the star images from the table's direct children, and Unload drops that array. Refresh
 * therefore needs Load to have run first. Bind records the definition name, refreshes and shows
 * the item; Unbind hides it and clears the name.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class EmpireBannerTooltipBrick_EraStarItem : UIComponent, IEraStarItem
{
	[SerializeField]
	private UITable2D starsTable;

	private UIImage[] allStars;

	[SerializeField]
	private UILabel starsCountLabel;

	[SerializeField]
	private UIImage picto;

	[SerializeField]
	private UILabel scoreLabel;

	private StaticString eraStarDefinitionName = StaticString.Empty;

	public StaticString EraStarDefinitionName => eraStarDefinitionName;

	public void Bind(ref EraStarInfo eraStarInfo)
	{
		eraStarDefinitionName = eraStarInfo.EraStarDefinitionName;
		Refresh(ref eraStarInfo);
		base.UITransform.VisibleSelf = true;
	}

	public void Unbind()
	{
		base.UITransform.VisibleSelf = false;
		eraStarDefinitionName = StaticString.Empty;
	}

	public void Refresh(ref EraStarInfo eraStarInfo)
	{
		// The mapper is looked up by the stored name, not the name in the info, so Bind must set
		// the name before Refresh uses it.
		UIMapper eraStarUIMapper = Utils.DataUtils.GetUIMapper(eraStarDefinitionName);
		((UIAbstractImage)picto).Texture = Utils.GameUtils.EraStars.FindPicto(eraStarUIMapper, eraStarInfo.Level);
		((Behaviour)picto).enabled = ((UIAbstractImage)picto).TextureRef.IsDefined;
		// The shared builder is cleared first, so only this entry's progress text reaches the
		// label.
		Utils.GameUtils.StringBuilder.Clear();
		Utils.GameUtils.EraStars.FormatProgress(ref eraStarInfo, Utils.GameUtils.StringBuilder, singleLine: true);
		scoreLabel.Text = Utils.GameUtils.StringBuilder.ToString();
		RefreshStarsCount(ref eraStarInfo);
	}

	protected override void Load()
	{
		// The table and its transform are loaded before this component's own base load and before
		// the child scan below.
		starsTable.LoadIfNecessary();
		starsTable.UITransform.LoadIfNecessary();
		base.Load();
		// The first pass counts children that carry a UIImage, so the array is sized exactly. The
		// second pass fills it in child order and skips other children. For example, children
		// image, spacer, image give an array of two.
		int imageChildCount = 0;
		int childCount = ((Component)starsTable).transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			if ((Object)((Component)((Component)starsTable).transform.GetChild(i)).GetComponent<UIImage>() != (Object)null)
			{
				imageChildCount++;
			}
		}
		int nextStarIndex = 0;
		allStars = new UIImage[imageChildCount];
		for (int j = 0; j < childCount; j++)
		{
			UIImage starImage = ((Component)((Component)starsTable).transform.GetChild(j)).GetComponent<UIImage>();
			if ((Object)starImage != (Object)null)
			{
				allStars[nextStarIndex++] = starImage;
			}
		}
	}

	protected override void Unload()
	{
		allStars = null;
		base.Unload();
	}

	private void RefreshStarsCount(ref EraStarInfo eraStarInfo)
	{
		// A null thresholds array counts as zero: every star image is hidden and the table is
		// shown empty.
		int starImageCount = allStars.Length;
		int thresholdCount = eraStarInfo.Thresholds?.Length ?? 0;
		bool fitsInTable = starImageCount >= thresholdCount;
		if (fitsInTable)
		{
			for (int i = 0; i < thresholdCount; i++)
			{
				UIImage star = allStars[i];
				ref UIStyleController styleController = ref ((UIRenderer)star).StyleController;
				// With Level 2 and four thresholds, stars 0 and 1 get the unlocked tag and stars 2
				// and 3 have their tags cleared. Any extra images past the fourth are hidden by
				// the next loop.
				if (i < eraStarInfo.Level)
				{
					styleController.SetAdditionalTags(Utils.GameUtils.EraStars.EraStarUnlockedTag);
				}
				else
				{
					styleController.ClearAdditionalTags(includeDefaultStates: true);
				}
				((UIComponent)star).UITransform.VisibleSelf = true;
			}
			for (int j = thresholdCount; j < starImageCount; j++)
			{
				((UIComponent)allStars[j]).UITransform.VisibleSelf = false;
			}
		}
		else
		{
			// This branch runs only when the table is too small for every threshold, and the label
			// then shows level over total.
			starsCountLabel.Text = Utils.FormatUtils.FormatRatio(eraStarInfo.Level, thresholdCount);
		}
		((UIComponent)starsTable).UITransform.VisibleSelf = fitsInTable;
		((UIComponent)starsCountLabel).UITransform.VisibleSelf = !fitsInTable;
	}
}
