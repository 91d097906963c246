/*
 * Drives the selected, hovered and targetable highlight effects of one presentation entity. Each
 * of the three is a BoolAndAnchor slot that loads its effect material from a Guid found in the
 * entity-feedback asset database, and fades in or out on its own timer. The public setters merge
 * activation flags from the Presentation and UI sources, recompute which slot suppresses which,
 * and register the component with PresentationEntityFeedbackManager once it is Loaded and any
 * state is on. The manager then calls AddParticle every frame. AddParticle feeds the entity's
 * position, orientation and empire colors into each slot, and each slot emits a one-frame particle
 * while visible; when no slot reports it must continue, the component unregisters itself.
 */
using Cyrotor.Graphics.Tools;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Fx.GPUType;
using Cyrotor.Mercury.Fx;
using AssetReferenceRepository = Cyrotor.Mercury.Fx.AssetReferenceRepository;
using Cyrotor.Mercury.Fx.HgFx;
using UnityEngine.Rendering;
using System;
using UnityEngine;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Framework;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Terrain;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationEntityFeedback : LoadableBehaviour, IInplaceLinkedListContent<PresentationEntityFeedback>
	{
		/// <summary>
		/// One feedback effect: serialized fade and placement settings plus runtime state, namely
		/// the requested State, the Inhibited suppression, the fade level from 0 to 1, an optional
		/// anchor component and the loaded material cache.
		/// </summary>
		[Serializable]
		private struct BoolAndAnchor
		{
			public float FadeInDuration;

			public float FadeOutDuration;

			public bool FadeOnAlpha;

			public bool FadeOnSize;

			public bool NeedAnchor;

			public bool ApplyRotation;

			public bool AutoFadeWhileMoving;

			public bool UseEmpireColor;

			[NonSerialized]
			public bool State;

			[NonSerialized]
			public bool Inhibited;

			[NonSerialized]
			private HgFxAnchorComponent m_Anchor;

			[NonSerialized]
			private float m_FadeInOut;

			[NonSerialized]
			private HgFxEvolverMaterialCache m_EvolverMaterialCache;

			private uint m_ParticleUniqueId;

			private float m_Timer;

			/// <summary>
			/// The selected slot uses (true, true), so it fades while the entity moves and owns an
			/// anchor; the hovered and targetable slots use (false, false).
			/// </summary>
			public static BoolAndAnchor CreateDefault(bool autoFadeWhileMoving, bool needAnchor)
			{
				return new BoolAndAnchor
				{
					FadeInDuration = 0.1f,
					FadeOutDuration = 0.25f,
					FadeOnAlpha = true,
					FadeOnSize = false,
					NeedAnchor = needAnchor,
					ApplyRotation = true,
					AutoFadeWhileMoving = autoFadeWhileMoving,
					UseEmpireColor = false,
				};
			}

			/// <summary>
			/// Returns false when the cache cannot match fxGuid, or when a material was loaded but
			/// does not yet report Loaded; a null loaded material still counts as success.
			/// </summary>
			public bool Load(PresentationEntityFeedback container, Cyrotor.Graphics.Fx.IFxManager fxManager, Guid fxGuid, uint doublonAvoidanceIndex)
			{
				bool resolved = true;

				bool found = m_EvolverMaterialCache.RefreshLoadedObject(fxGuid);
				if (found)
				{
					m_EvolverMaterialCache.LoadIFN(fxManager, doublonAvoidanceIndex);
					found = (m_EvolverMaterialCache.LoadedEvolverMaterial == null || m_EvolverMaterialCache.LoadedEvolverMaterial.Loaded);
				}

				return resolved && found;
			}

			public void Unload()
			{
				if (m_Anchor != null)
				{
					m_Anchor.enabled = false; // this does job of unloading visually
				}

				m_EvolverMaterialCache.Unload();
			}

			/// <summary>
			/// Advances the fade by dt and, while visible, emits one particle this frame; the
			/// returned bool tells the owner whether this slot still needs per-frame updates.
			/// </summary>
			public bool Update(float dt, ref Vector3 pos, ref Vector3 hexagonCenter, bool moving, ref Vector3 forward, ref Vector3 up, 
				Transform transformParent, ref Color primaryEmpireColor, ref Color secondaryEmpireColor, ref Color tertiaryEmpireColor, 
				FxComponentShurikenNewParticleAdder fxComponentShurikenNewParticleAdder, int worldColumnCount)
			{
				bool mustKeepAlive = false;

				// A slot that is inhibited, or that auto-fades and whose entity is moving, fades
				// out even when State is true.
				bool autoInhibit = Inhibited || (AutoFadeWhileMoving && moving);
				if (State && !autoInhibit)
				{
					// (Re)starting to show it
					if (m_FadeInOut == 0)
					{
						if (NeedAnchor && (m_Anchor == null))
						{
							m_Anchor = transformParent.gameObject.AddComponent<HgFxAnchorComponent>();
						}
						m_ParticleUniqueId = fxComponentShurikenNewParticleAdder.GetNewParticleUniqueId();
						m_Timer = 0.0f;
					}
					// Load anchor IFN
					if (NeedAnchor && (m_Anchor!=null) && (!m_Anchor.Loaded))
					{
						m_Anchor.LoadIFN();
					}
					// Fade in
					m_FadeInOut = (FadeInDuration > 0.0f) ? m_FadeInOut + dt / FadeInDuration : 1.0f;
					m_FadeInOut = (m_FadeInOut > 1.0f) ? 1.0f : m_FadeInOut;
					mustKeepAlive = true;
				}
				else
				{
					if(m_FadeInOut > 0)
					{
						// Fade out
						m_FadeInOut = (FadeOutDuration > 0.0f) ? m_FadeInOut - dt / FadeOutDuration : 0.0f;
						m_FadeInOut = (m_FadeInOut < 0.0f) ? 0.0f : m_FadeInOut;
						if (m_FadeInOut == 0.0f)
						{
							// Reset the anchor
							if (m_Anchor != null)
							{
								m_Anchor.enabled = false; // needed because Destroy is called at the end of the frame

								GameObject.DestroyImmediate(m_Anchor);

								m_Anchor = null;
							}

							mustKeepAlive = false;
						}
						else
						{
							mustKeepAlive = true;
						}
					}
				}
				bool anchorLoaded = m_Anchor && m_Anchor.Loaded;
				// Update the empire color every frame because changes of material revision index is not detected. This is a "forced refresh"
				if (anchorLoaded)
				{
					m_Anchor.SetColors(primaryEmpireColor, secondaryEmpireColor, tertiaryEmpireColor);
				}

				// A particle is emitted only while visible or fading, and only when the material
				// cache reports an index above 0.
				if (mustKeepAlive && (m_EvolverMaterialCache.EvolverMaterialAndEvolverIndex > 0))
				{
					// Auto-fading slots are drawn at the hexagon center rather than the model
					// position.
					Vector3 particlePos = AutoFadeWhileMoving ? hexagonCenter : pos;

					// Pass
					CPUShurikenNewParticle particle = CPUShurikenNewParticle.DefaultValue();
					particle.EvolveTime = dt;
					particle.Particle.EvolverMaterialIndex = m_EvolverMaterialCache.LoadedEvolverMaterial.MaterialIndex;
					particle.EvolverIndex = m_EvolverMaterialCache.LoadedEvolverMaterial.EvolverIndex;
					particle.Particle.UniqueId = m_ParticleUniqueId;
					particle.Particle.Pos = TerrainHexagonMath.RemoveCyclicity(worldColumnCount, particlePos);
					particle.Particle.Direction = ApplyRotation ? forward : Vector3.forward;
					particle.Particle.Up = ApplyRotation ? up : Vector3.up;
					Color color = UseEmpireColor ? primaryEmpireColor.linear : Color.white;
					// Alpha carries the fade unless FadeOnAlpha is off; FadeOnSize scales the
					// particle instead, so both can be active at once.
					color.a = (FadeOnAlpha ? m_FadeInOut : 1.0f);
					particle.Particle.Color = color;
					particle.Particle.Size = FadeOnSize ? m_FadeInOut * Vector3.one : Vector3.one;
					particle.Particle.Speed = 0.0f;
					particle.Particle.CentroidId = anchorLoaded ? m_Anchor.AnchorIndex : 0;
					// StartLifetime is the time accumulated since the last fresh start, so the
					// effect's own animation keeps running even though each particle lives one
					// frame.
					particle.Particle.StartLifetime = m_Timer;
					particle.Particle.RevisionIndex = anchorLoaded ? m_Anchor.RevisionIndex : 0;
					particle.Particle.Multipurpose16Bit = 0;
					particle.Particle.Flag = ShurikenNewParticle.OneFrameParticleFlag;
					fxComponentShurikenNewParticleAdder.AddCPUParticle(ref particle);
					m_Timer += dt;
				}

				// An inhibited slot reports true even when faded out, which keeps the component
				// registered so the slot can fade back in as soon as the inhibition lifts.
				return mustKeepAlive || autoInhibit;
			}
		}

		[Flags]
		public enum ActivationFlags
		{
			/// <summary>
			/// None is the zero value shared by all three flag fields; a state counts as on while
			/// any flag bit is set.
			/// </summary>
			None = 0,	// Helps to debug the PresentationFlag
			Presentation = 1 << 0,
			UI = 1 << 1,
		}

		public static StaticString FeedbackDatabaseName = new StaticString("*/EntityFeedback");
		public static StaticString SelectedEntryName = new StaticString("Selected");
		public static StaticString HoveredEntryName = new StaticString("Hovered");
		public static StaticString TargetableEntryName = new StaticString("Targetable");

		[SerializeField]
		private PresentationEntityLevelBuildEnums.EntityType entityType = PresentationEntityLevelBuildEnums.EntityType.Unit;

		[SerializeField]
		private float snapToHexCenterDuration = 0.25f;

		/// <summary>
		/// Serialized defaults for the three slots; selection is the only one that needs an anchor
		/// and auto-fades while moving.
		/// </summary>
		[SerializeField]
		private BoolAndAnchor selected = BoolAndAnchor.CreateDefault(true, true);

		[SerializeField]
		private BoolAndAnchor hovered = BoolAndAnchor.CreateDefault(false, false);

		[SerializeField]
		private BoolAndAnchor targetable = BoolAndAnchor.CreateDefault(false, false);

		[NonSerialized]
		private PresentationEntityFeedbackManager presentationUnitFeedbackHolderManager;
		[NonSerialized]
		private IPresentationEntityFeedbackProvider presentationEntity;
		/// <summary>
		/// The provider's revision index seen when empire colors were last read; AddParticle
		/// re-reads the colors only when this differs.
		/// </summary>
		[NonSerialized]
		private int presentationEntityRevisionIndex;
		[NonSerialized]
		private Transform transform;

		/// <summary>
		/// Eased toward 0 while the entity moves and toward 1 while it stands still, over
		/// snapToHexCenterDuration.
		/// </summary>
		[NonSerialized]
		private float hexagonCenterLerpFactor = 1;

		/// <summary>
		/// One flag set per state, so that a UI source and a Presentation source can request the
		/// same state independently.
		/// </summary>
		private ActivationFlags selectedActivationFlags;
		private ActivationFlags hoveredActivationFlags;
		private ActivationFlags targetableActivationFlags;

		private Color primaryEmpireColor = Color.white;
		private Color secondaryEmpireColor = Color.white;
		private Color tertiaryEmpireColor = Color.white;

		[NonSerialized]
		private ConstHexBufferProvider constHexBufferProvider;

		public bool Selected
		{
			get
			{
				return selected.State;
			}

			// Each setter recomputes inhibition before registering, so a slot never runs a frame
			// with stale suppression.
			private set
			{
				selected.State = value;
				UpdateInhibition();
				RegisterIFN();
			}
		}

		public bool Hovered
		{
			get
			{
				return hovered.State;
			}

			private set
			{
				hovered.State = value;
				UpdateInhibition();
				RegisterIFN();
			}
		}

		public bool Targetable
		{
			get
			{
				return targetable.State;
			}

			private set
			{
				targetable.State = value;
				UpdateInhibition();
				RegisterIFN();
			}
		}

		// For IInplaceLinkedList
		private PresentationEntityFeedback next;
		private PresentationEntityFeedback previous;
		private bool inList;
		PresentationEntityFeedback IInplaceLinkedListContent<PresentationEntityFeedback>.Next
		{
			get
			{
				return next;
			}

			set
			{
				next = value;
			}
		}

		PresentationEntityFeedback IInplaceLinkedListContent<PresentationEntityFeedback>.Previous
		{
			get
			{
				return previous;
			}

			set
			{
				previous = value;
			}
		}

		bool IInplaceLinkedListContent<PresentationEntityFeedback>.InList
		{
			get
			{
				return inList;
			}

			set
			{
				inList = value;
			}
		}

		/// <summary>
		/// With Presentation then UI set, the flags become 1 then 3; clearing Presentation leaves
		/// 2, so Selected stays true until UI also clears.
		/// </summary>
		public void SetSelected(bool selected, ActivationFlags activationFlag)
		{
			if (selected)
			{
				selectedActivationFlags |= activationFlag;
			}
			else
			{
				selectedActivationFlags &= ~activationFlag;
			}

			Selected = selectedActivationFlags != 0;
		}

		public void SetHovered(bool hovered, ActivationFlags activationFlag)
		{
			if (hovered)
			{
				hoveredActivationFlags |= activationFlag;
			}
			else
			{
				hoveredActivationFlags &= ~activationFlag;
			}

			Hovered = hoveredActivationFlags != 0;
		}

		public void SetTargetable(bool targetable, ActivationFlags activationFlag)
		{
			if (targetable)
			{
				targetableActivationFlags |= activationFlag;
			}
			else
			{
				targetableActivationFlags &= ~activationFlag;
			}

			Targetable = targetableActivationFlags != 0;
		}

		/// <summary>
		/// Called once per frame by the manager for each registered component. A missing provider
		/// unregisters immediately; otherwise all three slots are updated in order, sharing the
		/// same position, colors and particle adder.
		/// </summary>
		public void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt)
		{
			if(presentationEntity != null)
			{
				Vector3 modelPos, hexagonCenter, modelForward;
				bool hexagonCentered = false;
				bool moving = false;

				int worldColumnCount = (int)constHexBufferProvider.ConstHexBufferWidth;
				presentationEntity.GetPositionInformation(out modelPos, out modelForward, out hexagonCenter, out hexagonCentered);
				moving = presentationEntity.IsMoving();

				// When the entity is not centered on its hexagon, the factor restarts from 1
				// before this frame's step.
				if (!hexagonCentered)
				{
					hexagonCenterLerpFactor = 1;
				}
				if (moving)
				{
					// With snapToHexCenterDuration 0.25 and dt 0.05 the factor moves by 0.2 per
					// frame and is then clamped to the 0..1 range.
					hexagonCenterLerpFactor = (snapToHexCenterDuration > 0) ? (hexagonCenterLerpFactor - dt / snapToHexCenterDuration) : 1.0f;
				}
				else
				{
					hexagonCenterLerpFactor = (snapToHexCenterDuration > 0) ? (hexagonCenterLerpFactor + dt / snapToHexCenterDuration) : 1.0f;
				}
				hexagonCenterLerpFactor = Mathf.Clamp01(hexagonCenterLerpFactor);
				Vector3 up = Vector3.up;
				if (presentationEntityRevisionIndex != presentationEntity.RevisionIndex)
				{
					presentationEntityRevisionIndex = presentationEntity.RevisionIndex;
					presentationEntity.GetEmpireColors(out primaryEmpireColor, out secondaryEmpireColor, out tertiaryEmpireColor);
				}
				bool selectedPleaseContinue = selected.Update(dt, ref modelPos, ref hexagonCenter, moving, ref modelForward, ref up,
					transform, ref primaryEmpireColor, ref secondaryEmpireColor, ref tertiaryEmpireColor, adder, worldColumnCount);
				bool hoveredPleaseContinue = hovered.Update(dt, ref modelPos, ref hexagonCenter, moving, ref modelForward, ref up,
					transform, ref primaryEmpireColor, ref secondaryEmpireColor, ref tertiaryEmpireColor, adder, worldColumnCount);
				bool targetablePleaseContinue = targetable.Update(dt, ref modelPos, ref hexagonCenter, moving, ref modelForward, ref up,
					transform, ref primaryEmpireColor, ref secondaryEmpireColor, ref tertiaryEmpireColor, adder, worldColumnCount);

				// Unregistering stops further calls; a later setter reaching RegisterIFN adds the
				// component back.
				if (!selectedPleaseContinue && !hoveredPleaseContinue && !targetablePleaseContinue)
				{
					presentationUnitFeedbackHolderManager.Unregister(this);
				}
			}
			else
			{
				presentationUnitFeedbackHolderManager.Unregister(this);
			}
		}

		protected void OnEnable()
		{
			LoadIFN();
        }

		protected override void OnDisable()
		{
			base.OnDisable();
			UnloadIFN();
		}

		/// <summary>
		/// Dependencies count as resolved only when the manager, a provider that returns empire
		/// colors, all three effect materials, the anchor data buffer and the hex buffer provider
		/// are all available.
		/// </summary>
		protected override bool ResolveDependencies()
		{
			bool resolved = base.ResolveDependencies();

			// Services

			presentationUnitFeedbackHolderManager = (PresentationEntityFeedbackManager)RenderContextAccess.GetInstance<PresentationEntityFeedbackManager>(0);
			IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>(0);

			bool found = true;

			// The provider found the first time is kept across later resolutions.
			presentationEntity = presentationEntity ?? GetComponent<IPresentationEntityFeedbackProvider>();

			found = found && (presentationUnitFeedbackHolderManager != null);
			found = found && (presentationEntity != null && presentationEntity.GetEmpireColors(out primaryEmpireColor, out secondaryEmpireColor, out tertiaryEmpireColor) );

			// The effects are loaded only after the manager and provider were found.
			bool loaded = found && LoadOrReloadFx(fxManager);

			FxComponentBlobHgFxAnchorDataBuffer hgFxAnchorComponentDataBuffer = null;
			bool resolvedHgFx = HgFxAnchorComponent.GeneralResolveDependencies(0, ref hgFxAnchorComponentDataBuffer);

			constHexBufferProvider = constHexBufferProvider ?? RenderContextAccess.GetInstance<ConstHexBufferProvider>(0);

			return resolved && loaded && resolvedHgFx && found && constHexBufferProvider;
		}

		protected override void Load()
		{
			base.Load();
			// Starts the cached revision from the provider's current value, matching the colors
			// just read in ResolveDependencies.
			presentationEntityRevisionIndex = (presentationEntity!=null) ? presentationEntity.RevisionIndex : 0;
			transform = base.transform;
			// A state set before loading took effect without registering, so registration is
			// retried here.
			RegisterIFN();
		}

		protected override void Unload()
		{
			// Unregisters before the slots unload and references are cleared, so the manager never
			// calls AddParticle on a half-unloaded component.
			if (inList && presentationUnitFeedbackHolderManager)
			{
				presentationUnitFeedbackHolderManager.Unregister(this);
			}

			selected.Unload();
			hovered.Unload();
			targetable.Unload();

			constHexBufferProvider = null;
			presentationEntity = null;
			presentationUnitFeedbackHolderManager = null;
			transform = null;

			base.Unload();
		}

		/// <summary>
		/// Selection suppresses hover and targetable feedback, and hover suppresses targetable;
		/// State is left untouched, so each effect returns once the higher one ends.
		/// </summary>
		private void UpdateInhibition()
		{
			targetable.Inhibited = (selected.State || hovered.State);
			hovered.Inhibited = selected.State;
		}

		private bool NeedRegistration()
		{
			return (selected.State || hovered.State || targetable.State);
		}

		/// <summary>
		/// Registers only once Loaded, only while some state is on, and only when not already in
		/// the list. The lerp factor starts at its settled end so the first frame does not ease
		/// from a stale value.
		/// </summary>
		private void RegisterIFN()
		{
			if (Loaded && NeedRegistration() && !inList)
			{
				presentationUnitFeedbackHolderManager.Register(this);
                hexagonCenterLerpFactor = presentationEntity.IsMoving() ? 0 : 1;
			}
		}

		/// <summary>
		/// One request, filtered by this entity type, is reused for all three lookups; only its
		/// custom-entry criterion changes per slot. All three slots share one doublon avoidance
		/// index. Every slot is loaded even when an earlier one fails, and without an fx manager
		/// nothing loads and the result is false.
		/// </summary>
		private bool LoadOrReloadFx(Cyrotor.Graphics.Fx.IFxManager fxManager)
		{
			AssetReferenceRepository assetReferenceRepository = AssetReferenceRepository.Instance();

			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref FeedbackDatabaseName);
			request.EntityType = entityType;

			uint doublonAvoidanceIndex = Cyrotor.Graphics.Fx.FxEvolverMaterial.NextDoublonAvoidanceIndex();
			if (fxManager != null)
			{
				bool selectedLoaded = selected.Load(this, fxManager, GetGuid(ref SelectedEntryName, assetReferenceRepository, ref request), doublonAvoidanceIndex);
				bool hoveredLoaded = hovered.Load(this, fxManager, GetGuid(ref HoveredEntryName, assetReferenceRepository, ref request), doublonAvoidanceIndex);
				bool targetableLoaded = targetable.Load(this, fxManager, GetGuid(ref TargetableEntryName, assetReferenceRepository, ref request), doublonAvoidanceIndex);
				return (selectedLoaded && hoveredLoaded && targetableLoaded);
			}

			return false;
		}

		/// <summary>
		/// Sets the custom-entry criterion on the shared request and returns the Guid the
		/// repository writes, starting from default(Guid).
		/// </summary>
		private Guid GetGuid(ref StaticString customEntry, AssetReferenceRepository assetReferenceRepository, ref AssetReferenceRepositoryRequest request)
		{
			request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.CustomEntry, ref customEntry);
			Guid guid = default(Guid);
			assetReferenceRepository.GetGuid(ref request, ref guid);
			return guid;
		}
	}
}
