/*
 * Each instance is one row of a fame ranking tooltip. Refresh reads an empire's entry from the
 * game snapshot and fills the portrait, the fame amount, the era-star display and, in online
 * games, a player-status picto, then makes the row visible. The fame stock is cached so that rows
 * sort through IComparable with the highest fame first. SetRank sets the rank text on its own, so
 * the owner can call it after sorting. Clear hides the row and unbinds the portrait.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Helpers;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;



namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
public class FameScoreTooltipBrick_Line : UIComponent, IComparable
{
	public void Refresh(int empireIndex, bool isOnline)
	{
		// Taken by ref to avoid copying the struct; empireIndex must be a valid index into
		// EmpireInfo.
		ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
		this.empirePortrait.Bind(empireIndex);
		this.empirePortrait.Refresh(false);
		this.fameScore = empireInfo.FameStock;
		this.fameScoreLabel.Text = FormatUtils.FormatAmount(this.fameScore, true, Rounding.ToZero, false, 0, false);
		// With a positive requirement the stars are drawn through RefreshEraGoals. Otherwise the
		// star table is hidden and the raw star count is shown as text in the fallback label.
		if (empireInfo.EraStarsRequirement > 0)
		{
			GameUtils.EraStars.RefreshEraGoals(this.eraStarsTable.UITransform, this.eraStarsFallbackTransform, this.eraStarsFallbackLabel, this.allEraStars, this.eraStarSample, 7, (int)empireInfo.EraStarsRequirement, (int)empireInfo.EraStarsCount);
		}
		else
		{
			this.eraStarsTable.UITransform.VisibleSelf = false;
			this.eraStarsFallbackTransform.VisibleSelf = true;
			this.eraStarsFallbackLabel.Text = empireInfo.EraStarsCount.Format();
		}
		// Offline rows keep None and never show a status picto, whatever the player's state is.
		UIPlayerStatus uiplayerStatus = UIPlayerStatus.None;
		bool hasStatusImage = false;
		if (isOnline)
		{
			uiplayerStatus = PresentationUtils.Multiplayer.GetUIPlayerStatus(empireIndex);
			hasStatusImage = PresentationUtils.Multiplayer.PlayerStatusShouldHaveImage(uiplayerStatus);
		}
		this.playerStatusPicto.enabled = hasStatusImage;
		if (hasStatusImage)
		{
			UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(uiplayerStatus);
			// Falls back to a white texture when there is no mapper or it has no picto image, and
			// to a white tint when there is no mapper.
			this.playerStatusPicto.Texture = (((enumUIMapper != null) ? enumUIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto, false) : null) ?? UITexture.White);
			this.playerStatusPicto.Color = ((enumUIMapper != null) ? enumUIMapper.Color : Color.white);
		}
		base.UITransform.VisibleSelf = true;
	}

	public void SetRank(int value)
	{
		this.rankLabel.Text = FormatUtils.FormatRank(value);
	}

	public void Clear()
	{
		base.UITransform.VisibleSelf = false;
		this.empirePortrait.Unbind();
	}

	int IComparable.CompareTo(object other)
	{
		// Negated so that an ascending sort puts higher fame first. For example, with 120 against
		// 80, CompareTo gives 1, which becomes -1, so the 120 row sorts first. other must be a
		// FameScoreTooltipBrick_Line.
		return -this.fameScore.CompareTo(((FameScoreTooltipBrick_Line)other).fameScore);
	}

	[UnityEngine.SerializeField]
	private UIAbstractImage playerStatusPicto;

	[UnityEngine.SerializeField]
	private EmpirePortrait empirePortrait;

	[UnityEngine.SerializeField]
	private UILabel rankLabel;

	[UnityEngine.SerializeField]
	private UILabel fameScoreLabel;

	[UnityEngine.SerializeField]
	private UIImage eraStarSample;

	[UnityEngine.SerializeField]
	private UITable1D eraStarsTable;

	[UnityEngine.SerializeField]
	private UITransform eraStarsFallbackTransform;

	[UnityEngine.SerializeField]
	private UILabel eraStarsFallbackLabel;

	/// <summary>
	/// Passed to RefreshEraGoals with eraStarSample on every refresh, and kept across refreshes.
	/// </summary>
	private List<UIImage> allEraStars = new List<UIImage>();

	/// <summary>
	/// Set by Refresh and read only by CompareTo, so sorting is only meaningful after each row has
	/// been refreshed.
	/// </summary>
	private FixedPoint fameScore = FixedPoint.Zero;
}
}
