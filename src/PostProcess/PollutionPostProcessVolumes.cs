/*
 * Drives global post-process volumes, one per configured profile, whose weights blend by pollution
 * level. Load adds or reuses a PostProcessVolume per profile on this GameObject and registers
 * Instance. Unload destroys them and resets the fade state. Each Update maps the externally set
 * level to a flag and restarts a fade of animationDuration seconds when it changes. It then gives
 * each profile a multiplier that crossfades between adjacent levels. Each volume's final weight is
 * that multiplier times the provider's render state for the profile's selector.
 */
using System;
using Cyrotor.Graphics;
using Cyrotor.Graphics.RenderContext;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Fx.PostProcessing;
using UnityEngine;

namespace Cyrotor.Mercury.PostProcess
{
	public class PollutionPostProcessVolumes : LoadableBehaviour
	{
		[Serializable]
		public struct RenderFeaturePostProcessProfile
		{
			public PostProcessProfile Profile;

			public RenderFeatureSelector RenderFeatureSelector;

			[Tooltip("PostProcess displayed according to the pollution level selected")]
			public PollutionLevel Pollution;

			[NonSerialized]
			public PostProcessVolume PostProcessVolume;

			public void Load(GameObject parent)
			{
				// Reuses an existing volume, so a repeated Load from OnValidate does not stack
				// extra components.
				PostProcessVolume = (PostProcessVolume != null) ? PostProcessVolume : parent.AddComponent<PostProcessVolume>();
				PostProcessVolume.isGlobal = true;
				PostProcessVolume.profile = Profile;
			}

			public void Unload()
			{
				if (PostProcessVolume != null)
				{
					UnityEngine.Object.Destroy(PostProcessVolume);
				}
				PostProcessVolume = null;
			}

			public void UpdateWeight(RenderFeatureProvider renderFeatureProvider, float weightMultiplier)
			{
				PostProcessVolume postProcessVolume = PostProcessVolume;
				// A zero multiplier skips the provider query entirely.
				if (weightMultiplier == 0f)
				{
					postProcessVolume.weight = 0f;
				}
				else
				{
					float renderState = renderFeatureProvider.ComputeRenderState(RenderFeatureSelector);
					postProcessVolume.weight = weightMultiplier * renderState;
				}
			}
		}

		[Flags]
		public enum PollutionLevel
		{
			None = 0x0,
			Level0 = 0x1,
			Level1 = 0x2,
			Level2 = 0x4,
			All = 0x8
		}

		public static PollutionPostProcessVolumes Instance;

		[SerializeField]
		[RenderContext]
		private int renderContext;

		[SerializeField]
		private float preCullPriority;

		[SerializeField]
		private RenderFeaturePostProcessProfile[] profiles;

		[SerializeField]
		[Range(0f, 10f)]
		private float animationDuration = 3f;

		[NonSerialized]
		private RenderFeatureProvider renderFeatureProvider;

		[NonSerialized]
		private int globalPollutionLevel;

		[NonSerialized]
		private PollutionLevel previousPollutionLevel;

		[NonSerialized]
		private float startTime = -1f;

		[NonSerialized]
		private float endTime;

		[NonSerialized]
		private float startPollution;

		[NonSerialized]
		private float endPollution;

		[NonSerialized]
		private float currentPollution;

		/// <summary>
		/// Write-only. The values 1 and 2 map to Level1 and Level2 and anything else maps to
		/// Level0, while the raw integer also becomes the fade target.
		/// </summary>
		public int GlobalPollutionLevel
		{
			set
			{
				globalPollutionLevel = value;
			}
		}

		protected void OnEnable()
		{
			LoadIFN();
		}

		protected override void OnDisable()
		{
			UnloadIFN();
		}

		/// <summary>
		/// While loaded, re-applies each profile to its volume so inspector edits take effect
		/// immediately.
		/// </summary>
		protected void OnValidate()
		{
			if (!Loaded)
			{
				return;
			}
			int profileCount = ((profiles != null) ? profiles.Length : 0);
			for (int i = 0; i < profileCount; i++)
			{
				profiles[i].Load(base.gameObject);
			}
		}

		protected override bool ResolveDependencies()
		{
			// The provider is looked up once and cached. Resolution stays false until the provider
			// itself reports resolved dependencies.
			renderFeatureProvider = renderFeatureProvider ?? RenderContextAccess.GetInstance<RenderFeatureProvider>(renderContext);
			bool baseResolved = base.ResolveDependencies();
			bool providerResolved = renderFeatureProvider != null && renderFeatureProvider.DependenciesResolved();
			return baseResolved && providerResolved;
		}

		protected override void Load()
		{
			int profileCount = ((profiles != null) ? profiles.Length : 0);
			for (int i = 0; i < profileCount; i++)
			{
				profiles[i].Load(base.gameObject);
			}
			Instance = this;
			base.Load();
		}

		protected override void Unload()
		{
			base.Unload();
			int profileCount = ((profiles != null) ? profiles.Length : 0);
			for (int i = 0; i < profileCount; i++)
			{
				profiles[i].Unload();
			}
			renderFeatureProvider = null;
			previousPollutionLevel = PollutionLevel.None;
			startPollution = -1f;
			endPollution = 0f;
			currentPollution = 0f;
			startTime = -1f;
			endTime = 0f;
			// Clears Instance only if it still refers to this component.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void Update()
		{
			if (!(renderFeatureProvider == null))
			{
				int profileCount = ((profiles != null) ? profiles.Length : 0);
				PollutionLevel pollutionLevel = ((globalPollutionLevel == 1) ? PollutionLevel.Level1 : ((globalPollutionLevel == 2) ? PollutionLevel.Level2 : PollutionLevel.Level0));
				float time = Time.time;
				// A new level shares no bit with the previous one, so the fade restarts from
				// wherever currentPollution is now. On the first Update previousPollutionLevel is
				// None, so a fade always starts. For example, at 0.4 mid-fade, switching to level
				// 2 fades from 0.4 to 2.
				if ((pollutionLevel & previousPollutionLevel) == PollutionLevel.None)
				{
					startTime = time;
					endTime = startTime + animationDuration;
					startPollution = currentPollution;
					endPollution = globalPollutionLevel;
					previousPollutionLevel = pollutionLevel;
				}
				// Once the fade has ended, the pollution value holds at its final level.
				if (time > endTime)
				{
					currentPollution = endPollution;
				}
				else
				{
					// Normalized elapsed time. With a zero duration it jumps straight to the
					// target. For example, 1.5 s into a 3 s fade from 0 to 2 gives t = 0.5 and
					// currentPollution = 1.
					float t = ((animationDuration > 0f) ? ((time - startTime) / animationDuration) : 1f);
					currentPollution = Mathf.Lerp(startPollution, endPollution, t);
				}
				for (int i = 0; i < profileCount; i++)
				{
					PollutionLevel pollution = profiles[i].Pollution;
					// Profiles flagged All receive full multiplier regardless of level.
					if ((pollution & PollutionLevel.All) != PollutionLevel.None)
					{
						profiles[i].UpdateWeight(renderFeatureProvider, 1f);
						continue;
					}
					float weightMultiplier = 0f;
					if (currentPollution >= 0f && currentPollution <= 1f)
					{
						// Between 0 and 1, Level0 fades out as Level1 fades in. At 0.25, Level0
						// gets 0.75, Level1 gets 0.25 and Level2 gets 0. A profile flagged both
						// Level0 and Level1 takes the Level0 branch.
						weightMultiplier = (((pollution & PollutionLevel.Level0) != PollutionLevel.None) ? (1f - currentPollution) : (((pollution & PollutionLevel.Level1) != PollutionLevel.None) ? currentPollution : 0f));
					}
					else if (currentPollution > 1f && currentPollution <= 2f)
					{
						// At 1.5, Level1 gets 0.5 and Level2 gets 0.5, while Level0 gets 0.
						weightMultiplier = (((pollution & PollutionLevel.Level1) != PollutionLevel.None) ? (2f - currentPollution) : (((pollution & PollutionLevel.Level2) != PollutionLevel.None) ? (currentPollution - 1f) : 0f));
					}
					else
					{
						// Outside 0–2, for example with a level of 3, profiles flagged Level0 get
						// full weight and all others get none.
						weightMultiplier = (((pollution & PollutionLevel.Level0) != PollutionLevel.None || (pollution & PollutionLevel.None) != PollutionLevel.None) ? 1f : 0f);
					}
					profiles[i].UpdateWeight(renderFeatureProvider, weightMultiplier);
				}
			}
		}
	}
}
