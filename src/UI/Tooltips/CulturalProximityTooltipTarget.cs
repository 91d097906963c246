/*
 * Tooltip target that carries cultural proximity data and a gameplay orientation hint on top of a
 * title and description. Its public fields are exposed as explicit, read-only views through
 * ICulturalProximityProvider and IGameplayOrientationHintProvider. Clear returns every field to
 * the same values the field initializers give a new instance.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class CulturalProximityTooltipTarget : TitleAndDescription, ICulturalProximityProvider, IGameplayOrientationHintProvider
	{
		FixedPoint ICulturalProximityProvider.Value
		{
			get
			{
				return this.CulturalProximityInfo.Value;
			}
		}

		StaticString ICulturalProximityProvider.CulturalProximityDefinitionName
		{
			get
			{
				return this.CulturalProximityInfo.CulturalProximityDefinitionName;
			}
		}

		Cyrotor.Mercury.Data.Simulation.GameplayOrientation IGameplayOrientationHintProvider.GameplayOrientation
		{
			get
			{
				return this.GameplayOrientation;
			}
		}

		string IGameplayOrientationHintProvider.Header
		{
			get
			{
				return this.GameplayOrientationHeader;
			}
		}

		bool IGameplayOrientationHintProvider.IsTitleVisible
		{
			get
			{
				return this.IsGameplayOrientationTitleVisible;
			}
		}

		string IGameplayOrientationHintProvider.Hint
		{
			get
			{
				return this.GameplayOrientationHint;
			}
		}

		/// <summary>
		/// Base fields are cleared first. The header then goes back to the affinity bonus key
		/// rather than to an empty string, and the title is made visible again.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.CulturalProximityInfo = default(CulturalProximityInfo);
			this.GameplayOrientation = global::Cyrotor.Mercury.Data.Simulation.GameplayOrientation.None;
			this.GameplayOrientationHeader = "%TooltipBrickAffinityBonusTitle";
			this.IsGameplayOrientationTitleVisible = true;
			this.GameplayOrientationHint = string.Empty;
		}

		/// <summary>
		/// Same key that the field initializer and Clear use for the header.
		/// </summary>
		public const string DefaultGameplayOrientationHeader = "%TooltipBrickAffinityBonusTitle";

		public CulturalProximityInfo CulturalProximityInfo;

		public Cyrotor.Mercury.Data.Simulation.GameplayOrientation GameplayOrientation = global::Cyrotor.Mercury.Data.Simulation.GameplayOrientation.None;

		public string GameplayOrientationHeader = "%TooltipBrickAffinityBonusTitle";

		public bool IsGameplayOrientationTitleVisible = true;

		public string GameplayOrientationHint = string.Empty;
	}
}
