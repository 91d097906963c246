using System.Collections.Generic;
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class EraStarsHelper
		{
			/// <summary>
			/// The score that the next level of an era star asks; the last threshold once every
			/// level is reached; zero without thresholds.
			/// </summary>
			public FixedPoint FindNextThreshold(ref EraStarInfo eraStarInfo)
			{
				FixedPoint[] thresholds = EraStarsHelper.GetThresholds(ref eraStarInfo);
				if (thresholds == null || thresholds.Length == 0)
				{
					return FixedPoint.Zero;
				}
				int level = System.Math.Max(0, eraStarInfo.Level);
				return thresholds[System.Math.Min(level, thresholds.Length - 1)];
			}

			/// <summary>
			/// The score that the current level of an era star asked; zero before the first level.
			/// </summary>
			public FixedPoint FindPreviousThreshold(ref EraStarInfo eraStarInfo)
			{
				FixedPoint[] thresholds = EraStarsHelper.GetThresholds(ref eraStarInfo);
				if (thresholds == null || thresholds.Length == 0 || eraStarInfo.Level <= 0)
				{
					return FixedPoint.Zero;
				}
				return thresholds[System.Math.Min(eraStarInfo.Level, thresholds.Length) - 1];
			}

			/// <summary>
			/// Whether every level of an era star is reached.
			/// </summary>
			public bool IsCompleted(ref EraStarInfo eraStarInfo)
			{
				FixedPoint[] thresholds = EraStarsHelper.GetThresholds(ref eraStarInfo);
				return thresholds != null && eraStarInfo.Level >= thresholds.Length;
			}

			/// <summary>
			/// Appends the progress of an era star toward its next level ("score / threshold"),
			/// the word of completion once every level is reached.
			/// </summary>
			public void FormatProgress(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder, bool singleLine = false, bool withTitle = false)
			{
				if (withTitle)
				{
					stringBuilder.Append(this.gameUtils.dependencies.DataUtils.GetLocalizedTitle(eraStarInfo.EraStarDefinitionName));
					stringBuilder.Append(singleLine ? " " : "\n");
				}
				if (this.IsCompleted(ref eraStarInfo))
				{
					stringBuilder.Append(this.gameUtils.dependencies.TextUtils.Localize("%EraStarCompleted", false));
					return;
				}
				stringBuilder.Append(this.gameUtils.dependencies.FormatUtils.FormatRatio(eraStarInfo.Score, this.FindNextThreshold(ref eraStarInfo)));
			}

			/// <summary>
			/// Appends the description of an era star, from its UI mapper, with the score its next
			/// level asks as parameter.
			/// </summary>
			public void LocalizeDescription(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
				if (uiMapper == null)
				{
					stringBuilder.Append(this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper " + eraStarInfo.EraStarDefinitionName));
					return;
				}
				FixedPoint threshold = this.FindNextThreshold(ref eraStarInfo);
				this.gameUtils.dependencies.TextUtils.StartLocalize(uiMapper.Description, 1).AddParam(this.gameUtils.dependencies.FormatUtils.FormatAmount(threshold)).FormatAllParamsAsVariables().Translate(stringBuilder, null);
			}

			/// <summary>
			/// Appends the fame that the next level of an era star gives (with the bonus of the
			/// empire); nothing once every level is reached. Not single line, it comes with its
			/// title.
			/// </summary>
			public void LocalizeFameReward(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder, bool singleLine = true)
			{
				if (this.IsCompleted(ref eraStarInfo))
				{
					return;
				}
				FixedPoint reward = (eraStarInfo.CurrentRewardWithFameBonus is FixedPoint fameReward) ? fameReward : FixedPoint.Zero;
				string amount = this.gameUtils.dependencies.FormatUtils.FormatAmount(reward, false, Rounding.Default, false, 1, true);
				if (singleLine)
				{
					stringBuilder.Append(amount);
					return;
				}
				stringBuilder.Append(this.gameUtils.dependencies.TextUtils.Localize("%EraStarFameRewardFormat", amount, false));
			}

			/// <summary>
			/// Appends that an era star stands for a gameplay orientation when it is the one given
			/// (the orientation of the local faction); tells whether anything was appended.
			/// </summary>
			public bool LocalizeOrientationIfApplicable(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder, GameplayOrientation gameplayOrientation)
			{
				if (eraStarInfo.GameplayOrientation.Equals(default(GameplayOrientation)) || !eraStarInfo.GameplayOrientation.Equals(gameplayOrientation))
				{
					return false;
				}
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(gameplayOrientation);
				string orientation = (uiMapper != null) ? this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, false) : gameplayOrientation.ToString();
				stringBuilder.Append(this.gameUtils.dependencies.TextUtils.Localize("%EraStarGameplayOrientationFormat", orientation, false));
				return true;
			}

			/// <summary>
			/// Shows the era stars of a goal: one star image a star asked (lit for the stars got)
			/// while they fit in the table, else the count "got / asked" in the fallback label.
			/// </summary>
			public void RefreshEraGoals(UITransform starsTable, UITransform fallbackTransform, UILabel fallbackLabel, List<UIImage> stars, UIImage starSample, int maximumStarsInTable, int eraStarRequirement, int currentEraStars)
			{
				bool fitsInTable = eraStarRequirement <= maximumStarsInTable && stars != null && eraStarRequirement <= stars.Count;
				starsTable.VisibleSelf = fitsInTable;
				fallbackTransform.VisibleSelf = !fitsInTable;
				if (!fitsInTable)
				{
					fallbackLabel.Text = this.gameUtils.dependencies.FormatUtils.FormatRatio(currentEraStars, eraStarRequirement);
					return;
				}
				if (starSample != null)
				{
					starSample.UITransform.VisibleSelf = false;
				}
				for (int i = 0; i < stars.Count; i++)
				{
					UIImage star = stars[i];
					star.UITransform.VisibleSelf = i < eraStarRequirement;
					star.StyleController.SetAdditionalTags((i < currentEraStars) ? this.EraStarUnlockedTag : (StaticString)null, false);
				}
			}

			/// <summary>
			/// Asks the sandbox (god mode) to give the local empire the score of the next level of
			/// every era star.
			/// </summary>
			public void SendForceGainEraStarScoreOrder()
			{
				this.SendForceGainEraStarScoreOrder(StaticString.Empty);
			}

			/// <summary>
			/// Asks the sandbox (god mode) to give the local empire the score of the next level of
			/// an era star; every era star when no name is given.
			/// </summary>
			public void SendForceGainEraStarScoreOrder(StaticString eraStarDefinitionName)
			{
				Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(new OrderForceGainEraStarScore
				{
					EraStarDefinitionName = eraStarDefinitionName
				});
			}

			/// <summary>
			/// Asks the sandbox (god mode) to give the local empire the score of the next level of
			/// an era star.
			/// </summary>
			public void SendForceGainEraStarScoreOrder(ref EraStarInfo eraStarInfo)
			{
				this.SendForceGainEraStarScoreOrder(eraStarInfo.EraStarDefinitionName);
			}

			private static FixedPoint[] GetThresholds(ref EraStarInfo eraStarInfo)
			{
				return eraStarInfo.Thresholds as FixedPoint[];
			}
		}
	}
}
