using System;
using Cyrotor.Framework;
using Cyrotor.Graphics.Fx;
using UnityEngine;

namespace Cyrotor.Mercury.UI.UIFx
{
	/// <summary>
	/// A particle effect of the UI, read from the UI effect database: how it evolves (a burst, a
	/// continuous emission, a wisp that travels to a target, or forever), its evolver materials
	/// for the start, the continuous part and the stop, and the settings of each mode.
	/// </summary>
	public class UIFxDefinition : ScriptableObject, IDatatableElement
	{
		/// <summary>
		/// How the effect evolves over its life.
		/// </summary>
		public enum EvolveOptionEnum
		{
			Burst,
			Continuous,
			Wisp,
			Eternal,
			UIFxInstanceParam_Last_LifeBegin
		}

		/// <summary>
		/// Options of the particles emitted at the start and the stop.
		/// </summary>
		[Flags]
		public enum EmitOptionEnum
		{
			None = 0,
			ReverseUpOnStart = 1 << 0,
			ForwardOnStop = 1 << 1
		}

		/// <summary>
		/// Options of a wisp.
		/// </summary>
		[Flags]
		public enum WispOptionEnum
		{
			None = 0,
			KeepParticleAlignedToWisp = 1 << 0
		}

		/// <summary>
		/// Settings of the continuous part: its duration (0 or less runs until stopped) and its
		/// fades.
		/// </summary>
		[Serializable]
		public class ContinuousSettingsData
		{
			/// <summary>
			/// Duration of the continuous part, in seconds; 0 or less runs until stopped.
			/// </summary>
			public float Duration;

			/// <summary>
			/// Whether the effect fades in.
			/// </summary>
			public bool HasFadeIn;

			/// <summary>
			/// Duration of the fade in, in seconds.
			/// </summary>
			public float FadeInDuration;

			/// <summary>
			/// Whether the fade in scales the particles.
			/// </summary>
			public bool FadeInSize;

			/// <summary>
			/// Whether the fade in changes the opacity of the particles.
			/// </summary>
			public bool FadeInOpacity;

			/// <summary>
			/// Whether the effect fades out.
			/// </summary>
			public bool HasFadeOut;

			/// <summary>
			/// Duration of the fade out, in seconds.
			/// </summary>
			public float FadeOutDuration;

			/// <summary>
			/// Whether the fade out scales the particles.
			/// </summary>
			public bool FadeOutSize;

			/// <summary>
			/// Whether the fade out changes the opacity of the particles.
			/// </summary>
			public bool FadeOutOpacity;
		}

		/// <summary>
		/// Settings of a wisp: its speed, the bounds of its travel time and its path.
		/// </summary>
		[Serializable]
		public class WispSettingsData
		{
			/// <summary>
			/// Speed of the wisp, in UI units per second.
			/// </summary>
			public float Speed = 1f;

			/// <summary>
			/// Shortest travel time, in seconds.
			/// </summary>
			public float MinDuration;

			/// <summary>
			/// Longest travel time, in seconds.
			/// </summary>
			public float MaxDuration = 1f;

			/// <summary>
			/// Options of the wisp.
			/// </summary>
			public WispOptionEnum Options;

			/// <summary>
			/// Height of the arc that the wisp draws, as a share of its travel length.
			/// </summary>
			public float ArcHeight;

			/// <summary>
			/// Moves the wisp along its path from the local start position (the travel) to the
			/// origin, for the progress alpha (0 to 1): writes the position and the direction of
			/// travel, and the travel time it took.
			/// </summary>
			public void ComputeValue(float alpha, float stepAlpha, float lifeTime, float dt, uint uniqueId, ref Vector3 localPosition, ref Vector3 position, ref Vector3 direction, ref float wispDuration)
			{
				float clampedAlpha = Mathf.Clamp01(alpha);
				Vector3 start = localPosition;
				Vector3 travel = -start;
				float length = travel.magnitude;
				Vector3 side = new Vector3(-travel.y, travel.x, 0f);
				if (side.sqrMagnitude > 0f)
				{
					side = side.normalized;
				}
				float arc = 4f * clampedAlpha * (1f - clampedAlpha) * this.ArcHeight * length;
				position = start + travel * clampedAlpha + side * arc;
				float nextAlpha = Mathf.Clamp01(clampedAlpha + stepAlpha);
				float nextArc = 4f * nextAlpha * (1f - nextAlpha) * this.ArcHeight * length;
				Vector3 nextPosition = start + travel * nextAlpha + side * nextArc;
				Vector3 delta = nextPosition - position;
				if (delta.sqrMagnitude > 0f)
				{
					direction = delta.normalized;
				}
				wispDuration = (this.Speed > 0f) ? (length / Math.Max(1f, this.Speed)) : 0f;
			}
		}

		/// <summary>
		/// How the effect evolves over its life.
		/// </summary>
		public EvolveOptionEnum EvolveOption;

		/// <summary>
		/// Options of the particles emitted at the start and the stop.
		/// </summary>
		public EmitOptionEnum EmitOptions;

		/// <summary>
		/// Longest duration of a burst, in seconds.
		/// </summary>
		public float BurstMaxDuration = 1f;

		/// <summary>
		/// Settings of the continuous part.
		/// </summary>
		public ContinuousSettingsData ContinuousSettings = new ContinuousSettingsData();

		/// <summary>
		/// Settings of a wisp.
		/// </summary>
		public WispSettingsData WispSettings = new WispSettingsData();

		/// <summary>
		/// Evolver material of the start burst.
		/// </summary>
		public FxEvolverMaterial StartEvolverMaterial;

		/// <summary>
		/// Evolver material of the continuous part.
		/// </summary>
		public FxEvolverMaterial ContinuousEvolverMaterial;

		/// <summary>
		/// Evolver material of the stop burst.
		/// </summary>
		public FxEvolverMaterial StopEvolverMaterial;

		private StaticString definitionName = StaticString.Empty;

		/// <summary>
		/// The name of the definition in the database.
		/// </summary>
		public StaticString Name
		{
			get
			{
				return this.definitionName;
			}
			set
			{
				this.definitionName = value ?? StaticString.Empty;
			}
		}

		/// <summary>
		/// Whether the evolver materials are loaded.
		/// </summary>
		public bool Loaded { get; private set; }

		/// <summary>
		/// The start evolver material once loaded, or null.
		/// </summary>
		public FxEvolverMaterial LoadedStartEvolverMaterial
		{
			get
			{
				return (this.Loaded && this.StartEvolverMaterial != null && this.StartEvolverMaterial.Loaded) ? this.StartEvolverMaterial : null;
			}
		}

		/// <summary>
		/// The continuous evolver material once loaded, or null.
		/// </summary>
		public FxEvolverMaterial LoadedContinuousEvolverMaterial
		{
			get
			{
				return (this.Loaded && this.ContinuousEvolverMaterial != null && this.ContinuousEvolverMaterial.Loaded) ? this.ContinuousEvolverMaterial : null;
			}
		}

		/// <summary>
		/// The stop evolver material once loaded, or null.
		/// </summary>
		public FxEvolverMaterial LoadedStopEvolverMaterial
		{
			get
			{
				return (this.Loaded && this.StopEvolverMaterial != null && this.StopEvolverMaterial.Loaded) ? this.StopEvolverMaterial : null;
			}
		}

		/// <summary>
		/// Loads the evolver materials if needed (IFN: if not loaded yet). The definition counts as
		/// loaded once every material it names is loaded.
		/// </summary>
		public void LoadIFN(IFxManager fxManager, uint doublonAvoidanceIndex)
		{
			if (this.Loaded)
			{
				return;
			}
			bool loaded = fxManager != null;
			loaded &= UIFxDefinition.LoadMaterialIFN(this.StartEvolverMaterial, fxManager, doublonAvoidanceIndex);
			loaded &= UIFxDefinition.LoadMaterialIFN(this.ContinuousEvolverMaterial, fxManager, doublonAvoidanceIndex);
			loaded &= UIFxDefinition.LoadMaterialIFN(this.StopEvolverMaterial, fxManager, doublonAvoidanceIndex);
			this.Loaded = loaded;
		}

		private static bool LoadMaterialIFN(FxEvolverMaterial material, IFxManager fxManager, uint doublonAvoidanceIndex)
		{
			if (material == null)
			{
				return true;
			}
			if (!material.Loaded)
			{
				material.LoadIFN(fxManager, doublonAvoidanceIndex);
			}
			return material.Loaded;
		}
	}
}
