/*
 * Fills a tooltip for an era star tied to a gameplay orientation. The target must provide both era
 * star info and a gameplay orientation. The description comes from the orientation's affinity UI
 * mapper. When the star info is present, its medal picto, progress text and reward text are filled
 * into the score section; otherwise that section is hidden.
 */
using System;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;



namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
public class GameplayOrientationEraStarTooltipBrick : TooltipBrick
{
	protected override bool Bind(string message, object target, object context)
	{
		// Both interfaces must be on the same target; if either is missing, the tooltip is
		// rejected.
		IEraStarInfoProvider eraStarInfoProvider = target as IEraStarInfoProvider;
		if (eraStarInfoProvider == null)
		{
			return false;
		}
		IGameplayOrientationProvider gameplayOrientationProvider = target as IGameplayOrientationProvider;
		if (gameplayOrientationProvider == null)
		{
			return false;
		}
		GameplayOrientation gameplayOrientation = gameplayOrientationProvider.GameplayOrientation;
		// None and Count are rejected along with a missing mapper.
		if (gameplayOrientation == GameplayOrientation.None || gameplayOrientation == GameplayOrientation.Count)
		{
			return false;
		}
		AffinityUIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<AffinityUIMapper>(gameplayOrientation);
		if (enumUIMapper == null)
		{
			return false;
		}
		this.descriptionLabel.Text = enumUIMapper.FameRewardDescription;
		EraStarInfo? eraStarInfo = eraStarInfoProvider.EraStarInfo;
		if (eraStarInfo != null)
		{
			EraStarInfo value = eraStarInfo.Value;
			this.eraMedalPicto.Texture = GameUtils.EraStars.FindPicto(DataUtils.GetUIMapper(value.EraStarDefinitionName), value.Level);
			// The picto is enabled only when FindPicto returned a defined texture, so an unknown
			// star or level shows no image.
			this.eraMedalPicto.enabled = this.eraMedalPicto.TextureRef.IsDefined;
			// The shared builder is cleared before each use because both the progress text and the
			// reward text are written into it in turn.
			GameUtils.StringBuilder.Clear();
			GameUtils.EraStars.FormatProgress(ref value, GameUtils.StringBuilder, true, true);
			this.scoreLabel.Text = GameUtils.StringBuilder.ToString();
			GameUtils.StringBuilder.Clear();
			GameUtils.EraStars.LocalizeFameReward(ref value, GameUtils.StringBuilder, true);
			this.rewardLabel.Text = GameUtils.StringBuilder.ToString();
			this.eraStarScoreTransform.VisibleSelf = true;
		}
		else
		{
			this.eraStarScoreTransform.VisibleSelf = false;
		}
		return true;
	}

	[UnityEngine.SerializeField]
	private UIImage eraMedalPicto;

	[UnityEngine.SerializeField]
	private UILabel scoreLabel;

	[UnityEngine.SerializeField]
	private UILabel descriptionLabel;

	[UnityEngine.SerializeField]
	private UILabel rewardLabel;

	[UnityEngine.SerializeField]
	private UITransform eraStarScoreTransform;
}
}
