/*
 * Holds per-status shader settings for sub-pawns, one ShaderValueConfig per
 * PresentationVisualStatus, with each channel gated by an Enable flag. RefreshConfigEnum rebuilds
 * the stored array so that entry i holds the config for status i. AnimationDuration and
 * DefaultValue read that array directly by the status's integer value, so they depend on this
 * layout. AnimationDuration picks a transition time, optionally varied by the previous status, and
 * DefaultValue builds the starting ShaderValues for a status.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation
{
	[CreateAssetMenu(fileName = "PresentationSubPawnVisualConfig", menuName = "Mercury/Production/Presentation Unit/PresentationSubPawnVisualConfig")]
	public class PresentationSubPawnVisualConfig : SerializedScriptableObject
	{
		/// <summary>
		/// Duration used when the owning status is entered from PreviousStatus.
		/// </summary>
		public struct AnimationDurationFromStatus
		{
			public global::Cyrotor.Mercury.Presentation.PresentationVisualStatus PreviousStatus;
			public float AnimationDuration;
		}
		public struct ShaderValueConfigAnimationDuration
		{
			public float DefaultAnimationDuration;
			public bool UsePreviousStatusVariation;
			public global::Cyrotor.Mercury.Presentation.PresentationSubPawnVisualConfig.AnimationDurationFromStatus[] Variations;
		}
		public struct ShaderValueConfigColor
		{
			public bool UseEmpireColor;
			public Color Color;
		}
		public struct ShaderValueConfig
		{
			public global::Cyrotor.Mercury.Presentation.PresentationVisualStatus Status;
			public bool EnableVisibility;
			public float Visibility;
			public bool EnableOpacity;
			public float Opacity;
			public bool EnableAdditive;
			public float Additive;
			public bool EnablePulseAdditive;
			public float PulseAdditive;
			public bool EnableColor;
			public global::Cyrotor.Mercury.Presentation.PresentationSubPawnVisualConfig.ShaderValueConfigColor Color;
			public bool EnableAnimationDuration;
			public global::Cyrotor.Mercury.Presentation.PresentationSubPawnVisualConfig.ShaderValueConfigAnimationDuration AnimationDuration;
			/// <summary>
			/// Every Enable flag starts false. Until it is edited, the entry gives zeros and
			/// transparent black in DefaultValue and a duration of 0 in AnimationDuration.
			/// </summary>
			public ShaderValueConfig(global::Cyrotor.Mercury.Presentation.PresentationVisualStatus status)
			{
				this.Status = status;
				this.EnableVisibility = false;
				this.EnableOpacity = false;
				this.EnableAdditive = false;
				this.EnablePulseAdditive = false;
				this.EnableColor = false;
				this.EnableAnimationDuration = false;
				this.Visibility = 0f;
				this.Opacity = 0f;
				this.Additive = 0f;
				this.PulseAdditive = 0f;
				this.AnimationDuration = default(global::Cyrotor.Mercury.Presentation.PresentationSubPawnVisualConfig.ShaderValueConfigAnimationDuration);
				this.Color = default(global::Cyrotor.Mercury.Presentation.PresentationSubPawnVisualConfig.ShaderValueConfigColor);
			}
		}
		[OdinSerialize]
		private PresentationSubPawnVisualConfig.ShaderValueConfig[] shaderValueConfigs;
		public void RefreshConfigEnum()
		{
			// Fixed number of status slots; index i in the rebuilt array is status value i.
			int statusCount = 10;
			PresentationSubPawnVisualConfig.ShaderValueConfig[] configsByStatus = new PresentationSubPawnVisualConfig.ShaderValueConfig[statusCount];
			if (this.shaderValueConfigs == null)
			{
				// A null array is replaced by 10 default entries without any search.
				this.shaderValueConfigs = configsByStatus;
				return;
			}
			for (int i = 0; i < statusCount; i++)
			{
				PresentationVisualStatus presentationVisualStatus = (PresentationVisualStatus)i;
				bool isFound = false;
				int configCount = this.shaderValueConfigs.Length;
				for (int j = 0; j < configCount; j++)
				{
					ref PresentationSubPawnVisualConfig.ShaderValueConfig existingConfig = ref this.shaderValueConfigs[j];
					// The first entry with a matching status wins. Later duplicates are dropped
					// from the rebuilt array, and so are entries whose status falls outside 0 to
					// 9.
					if (existingConfig.Status == presentationVisualStatus)
					{
						configsByStatus[i] = existingConfig;
						isFound = true;
						break;
					}
				}
				if (!isFound)
				{
					// A status with no stored entry gets a fresh, fully disabled entry tagged with
					// that status.
					configsByStatus[i] = new PresentationSubPawnVisualConfig.ShaderValueConfig(presentationVisualStatus);
				}
			}
			this.shaderValueConfigs = configsByStatus;
		}
		public float AnimationDuration(PresentationVisualStatus status, PresentationVisualStatus previousStatus)
		{
			float result = 0f;
			int statusIndex = (int)status;
			// Indexing by the status value assumes RefreshConfigEnum has already laid out the
			// array.
			ref PresentationSubPawnVisualConfig.ShaderValueConfig statusConfig = ref this.shaderValueConfigs[statusIndex];
			// When the duration is disabled the result stays 0.
			if (statusConfig.EnableAnimationDuration)
			{
				if (statusConfig.AnimationDuration.UsePreviousStatusVariation)
				{
					bool hasVariation = false;
					int variationCount = statusConfig.AnimationDuration.Variations.Length;
					for (int i = 0; i < variationCount; i++)
					{
						ref PresentationSubPawnVisualConfig.AnimationDurationFromStatus statusVariation = ref statusConfig.AnimationDuration.Variations[i];
						// Example: entering status 3 with Variations {PreviousStatus 1,
						// AnimationDuration 0.5} returns 0.5 when previousStatus is 1, and
						// DefaultAnimationDuration for any other previous status.
						if (statusVariation.PreviousStatus == previousStatus)
						{
							result = statusVariation.AnimationDuration;
							hasVariation = true;
							break;
						}
					}
					if (!hasVariation)
					{
						result = statusConfig.AnimationDuration.DefaultAnimationDuration;
					}
				}
				else
				{
					result = statusConfig.AnimationDuration.DefaultAnimationDuration;
				}
			}
			return result;
		}
		public global::Cyrotor.Mercury.Presentation.PresentationSubPawn.ShaderValues DefaultValue(PresentationVisualStatus status, float date, Color empireColor)
		{
			global::Cyrotor.Mercury.Presentation.PresentationSubPawn.ShaderValues result = default(global::Cyrotor.Mercury.Presentation.PresentationSubPawn.ShaderValues);
			result.Date = date;
			// Color stays transparent black unless EnableColor is set.
			result.Color = new Color(0f, 0f, 0f, 0f);
			int statusIndex = (int)status;
			ref PresentationSubPawnVisualConfig.ShaderValueConfig statusConfig = ref this.shaderValueConfigs[statusIndex];
			// A disabled channel yields 0 instead of its stored value.
			result.Visibility = (statusConfig.EnableVisibility ? statusConfig.Visibility : 0f);
			result.Opacity = (statusConfig.EnableOpacity ? statusConfig.Opacity : 0f);
			result.Additive = (statusConfig.EnableAdditive ? statusConfig.Additive : 0f);
			result.PulseAdditive = (statusConfig.EnablePulseAdditive ? statusConfig.PulseAdditive : 0f);
			if (statusConfig.EnableColor)
			{
				// UseEmpireColor replaces the configured Color with the caller's empireColor.
				result.Color = (statusConfig.Color.UseEmpireColor ? empireColor : statusConfig.Color.Color);
			}
			return result;
		}
	}
}
