/*
 * Builds and drives one displayable part of a pawn. CreateSubPawn makes a GameObject under the
 * pawn and adds the audio, event-interpreter and collider components. Initialize then loads the
 * definition, fills a PawnManager.PawnEntry with colors, palette and bone-rotation slots, and sets
 * up the PawnAnimator. Each LateUpdate, while the sub pawn is not hidden and is roughly on screen,
 * InitPawnEntry refreshes that entry from the animator's output motions, the current shader values
 * and the wheel or bone angles, then hands it to PawnManager. Visual status changes run as timed
 * transitions between two ShaderValues snapshots; while one is pending the sub pawn stays
 * registered with PresentationSubPawnManager, and OnUpdate finishes it and then chains, releases
 * or hides. Static helpers also build hexagon paths for cavalry moves.
 */
using UnityEngine;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.AI;
using System.Collections.Generic;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Rendering;
using System;
using Cyrotor.Mercury.Interop;
using System.Linq;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Data.Presentation;
using UnityEngine.EventSystems;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;
using UnityEngine.UI;
using Cyrotor.Wwise.Components;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Interop;
using MecanimEventData = Cyrotor.Mercury.Animation.MecanimEventData;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Display a sub part of a pawn: horse, man, war elephant…
	/// </summary>
	public class PresentationSubPawn : LoadableBehaviour,
	                                   IInplaceLinkedListContent<PresentationSubPawn>
	{
		#region Animation

		/// <summary>
		/// InitAmpliAnimation looks this clip up in the override controller to seed Pose0, so the
		/// entry holds a valid pose before the animator has produced any output.
		/// </summary>
		private static readonly string FallbackAnimationClip = "SA_C_Walk_Forward_00";

		/// <summary>
		/// Holds the end date of endShaderValues for which the shader fields of pawnEntry were last
		/// written, and InitPawnEntry compares against it. The start value of -1 differs from the
		/// idle end date of 0, so the first call computes the values.
		/// </summary>
		private float lastShaderValueTime = -1f;
				
		/// <summary>
		/// These scratch arrays are static and shared by every instance. InitAmpliAnimation and
		/// InitPawnEntry fill them and copy the results into pawnEntry before returning.
		/// </summary>
		static Animation.PawnManager.PawnEntryPose[] pawnEntryPoses = new Animation.PawnManager.PawnEntryPose[PawnManager.PawnEntry.PoseCount];
		/// <summary>
		/// This array is passed by ref to PawnAnimator.FillOutputFrom together with a count, and
		/// only the first count elements are read.
		/// </summary>
		private static OutputMotion[] sharedOutputMotionArray;
		static Animation.PawnManager.PawnBoneRotation[] boneRotations = new Animation.PawnManager.PawnBoneRotation[PawnManager.PawnEntry.BoneRotationCount];
		static float[] boneRotationAngle = new float[PawnManager.PawnEntry.BoneRotationCount];
		
		/// <summary>
		/// This per-sub-pawn record goes to PawnManager each visible frame. It holds the transform,
		/// skeleton, descriptor id, encoded colors, palette location, shader factors, poses and
		/// four bone rotations.
		/// </summary>
		private PawnManager.PawnEntry pawnEntry;
		private Animation.OverrideController animatorOverrideController;

		/// <summary>
		/// LateUpdate resets this to false first and sets it true only when the entry was submitted
		/// this frame.
		/// </summary>
		private bool wasVisible;

		[NonSerialized]
		public PawnAnimator PawnAnimator;

		[NonSerialized]
		public PawnAnimationCapability AnimationCapabilities;

		/// <summary>
		/// Only the three empire colors are re-encoded into the entry; skin, hair and shader values
		/// stay as InitAmpliAnimation left them.
		/// </summary>
		private void AmpliAnimationSetEmpireColor(Color primaryColor, Color secondaryColor, Color tertiaryColor)
		{
			pawnEntry.PrimaryEmpireColor = PawnManager.PawnEntry.EncodeColorUint(primaryColor);
			pawnEntry.SecondaryEmpireColor = PawnManager.PawnEntry.EncodeColorUint(secondaryColor);
			pawnEntry.ThirdEmpireColor = PawnManager.PawnEntry.EncodeColorUint(tertiaryColor);
		}

		/// <summary>
		/// Resetting lastShaderValueTime to -1 makes a later InitPawnEntry recompute the shader
		/// values instead of keeping the ones already in the entry.
		/// </summary>
		private void ReleaseAmpliAnimation()
		{
			pawnEntry = new PawnManager.PawnEntry();
			animatorOverrideController = null;
			lastShaderValueTime = -1f;
		}

		[NonSerialized]
		public bool IsShotTrajectoryCurved;

		[NonSerialized]
		public bool HasShield;
		[NonSerialized]
		public bool HasLongWeapon;
		/// <summary>
		/// These are stable hashes of fragment type names, compared against each attachment's
		/// FragmentType in InitAmpliAnimation.
		/// </summary>
		static readonly int BowWeaponType = PresentationPawnTagConfiguration.NamedFragmentDescriptor.GetStableHashCode("Bow");
		static readonly int ShieldFragmentType = PresentationPawnTagConfiguration.NamedFragmentDescriptor.GetStableHashCode("Shield");

		/// <summary>
		/// Fills pawnEntry for a new sub pawn. Content flags are derived once per definition and
		/// cached on its add-on, so later sub pawns of the same definition skip the attachment scan
		/// and only read the flags back. PresentationPawnDescription and RotationTransformInfos
		/// must already be set. Example: a PresentationPawnDefinition carrying a Bow fragment and a
		/// Shield fragment ends with Fighter, CurvedTrajectory and Shield, so IsFighter,
		/// IsShotTrajectoryCurved and HasShield all become true.
		/// </summary>
		private void InitAmpliAnimation(PresentationPawnAbstractDefinition pawnDefinition, 
		                                Color primaryColor, Color secondaryColor, Color tertiaryColor, 
		                                Color skinColor, Color hairFirstColor, Color hairSecondColor)
		{
			// Load the pawn definition add on.
			Animation.PresentationPawnDefinitionAddOn animationAddOn = PresentationPawnDefinitionAddOn.GetOrCreateAddOn(pawnDefinition);
			if (animationAddOn.LoadingStatus != LoadingStatusEnum.Loaded)
			{
				animationAddOn.Load(AnimationManager.Instance);
				// A main pawn fights, as does a secondary pawn with a bow, whose shots are curved;
				// a shield fragment gives the pawn its shield.
				PawnContentFlags contentFlags = pawnDefinition is PresentationPawnDefinition ? PawnContentFlags.Fighter : PawnContentFlags.None;
				// A null attachment array counts as empty. A null fragment gives type 0, and a
				// null FragmentType is hashed as an empty string.
				int attachementCount = pawnDefinition.Attachements?.Length ?? 0;
				for (int index = 0; index < attachementCount; ++index)
				{
					PresentationPawnFragment fragment = pawnDefinition.Attachements[index].Fragment.Value;
					int fragmentType = fragment != null ? PresentationPawnTagConfiguration.NamedFragmentDescriptor.GetStableHashCode(fragment.FragmentType ?? string.Empty) : 0;
					if (fragmentType == BowWeaponType)
					{
						contentFlags |= PawnContentFlags.Fighter | PawnContentFlags.CurvedTrajectory;
					}
					else if (fragmentType == ShieldFragmentType)
					{
						contentFlags |= PawnContentFlags.Shield;
					}
				}
				animationAddOn.ContentFlags = contentFlags;
			}

			// The flags are read back from the add-on, whether they were computed just now or by
			// an earlier sub pawn of the same definition.
			HasLongWeapon = (animationAddOn.ContentFlags & PawnContentFlags.LongWeapon) != 0;
			IsShotTrajectoryCurved = (animationAddOn.ContentFlags & PawnContentFlags.CurvedTrajectory) != 0;
			HasShield = (animationAddOn.ContentFlags & PawnContentFlags.Shield) != 0;
			IsFighter = (animationAddOn.ContentFlags & PawnContentFlags.Fighter) != 0;
			SynchronizeAnimationFrameWithOthers = (animationAddOn.ContentFlags & PawnContentFlags.FrameSync) != 0;
			SimpleAttackClipDuration = animationAddOn.SimpleAttackDuration;
			// The object space is taken from the transform now, and LateUpdate overwrites it on
			// every visible frame.
			pawnEntry.ObjectSpace = new Animation.TRS(transform);
			pawnEntry.SkeletonId = animationAddOn.Skeleton.SkeletonId;
			PawnManager pawnManager = PawnManager.Instance;
			// The id stays -1 when no PawnManager exists yet; InitPawnEntry retries the
			// registration in that case.
			pawnEntry.PawnDescriptorId = pawnManager?.RegisterPawnDefinition(pawnDefinition, AnimationManager.Instance) ?? -1;
			pawnEntry.SkinColor = PawnManager.PawnEntry.EncodeColorUint(skinColor);
			pawnEntry.MainHairColor = PawnManager.PawnEntry.EncodeColorUint(hairFirstColor);
			pawnEntry.SecondaryHairColor = PawnManager.PawnEntry.EncodeColorUint(hairSecondColor);
			pawnEntry.PrimaryEmpireColor = PawnManager.PawnEntry.EncodeColorUint(primaryColor);
			pawnEntry.SecondaryEmpireColor = PawnManager.PawnEntry.EncodeColorUint(secondaryColor);
			pawnEntry.ThirdEmpireColor = PawnManager.PawnEntry.EncodeColorUint(tertiaryColor);

				
			// The shader factors start neutral, and the first run of InitPawnEntry writes the real
			// ones from the visual status transition.
			pawnEntry.AdditiveColor = 0;
			pawnEntry.AdditiveFactor = 0f;
			pawnEntry.PulseAdditiveFactor = 0f;
			pawnEntry.HideFactor = 0f;

			// The definition itself serves as the palette. Its PixelIndex is copied into the entry
			// below, after the palette manager has had a chance to load it.
			ICharacterPalette palette = pawnDefinition;
			if (!palette.Loaded)
			{
				// It may be not loaded for example in the title screen.
				(CharacterPaletteManagerAsset.Instance)?.LoadPaletteIFN(pawnDefinition);
			}
			
			// Rotation.
			int boneRotationCount = 0;
			{
				// Rotation transforms take the first slots, with axis 1 and zero angle; wheels
				// take the next slots, with axis 0. InitPawnEntry fills the angles in the same
				// order with the same cap, so slot i always refers to the same bone. Bones are
				// found by GameObject name, which FillSerializedFieldAndCreateNeededComponent sets
				// to the description's bone name.
				int rotationTransformInfoCount = RotationTransformInfos?.Length ?? 0;
				for (int index = 0; index < rotationTransformInfoCount; ++index)
				{
					if (boneRotationCount < PawnManager.PawnEntry.BoneRotationCount)
					{
						boneRotations[boneRotationCount].Angle = 0f;
						boneRotations[boneRotationCount].AxisIndex = 1;
						boneRotations[boneRotationCount].SkeletonBoneIndex = (uint) animationAddOn.Skeleton.GetBoneIndex(RotationTransformInfos[index].RotationTransform.gameObject.name);
						boneRotationCount++;
					}
				}
			}
			
			int wheelInfoCount = PresentationPawnDescription.WheelInfos?.Length ?? 0;
			if (wheelInfoCount > 0)
			{
				// Each wheel starts at the current world position of its description point, so its
				// first Update counts only movement made after creation.
				var localToWorld = transform.localToWorldMatrix;
				runtimeWheels = new RuntimeWheel[wheelInfoCount];
				for (int index = 0; index < wheelInfoCount; ++index)
				{
					ref PresentationPawnDescription.WheelInfo wheeInfo = ref PresentationPawnDescription.WheelInfos[index];
					runtimeWheels[index] = new RuntimeWheel(ref wheeInfo, ref localToWorld);
					
					if (boneRotationCount < PawnManager.PawnEntry.BoneRotationCount)
					{
						boneRotations[boneRotationCount].Angle = runtimeWheels[index].Angle;
						boneRotations[boneRotationCount].AxisIndex = 0;
						boneRotations[boneRotationCount].SkeletonBoneIndex = (uint) animationAddOn.Skeleton.GetBoneIndex(wheeInfo.BoneName);
						boneRotationCount++;
					}
				}
			}
			
			// Unused slots get ushort.MaxValue as bone index and a zero angle. Example: two
			// rotation transforms and one wheel fill slots 0 to 2, and every slot from 3 up is
			// cleared.
			for (int index = boneRotationCount; index < PawnManager.PawnEntry.BoneRotationCount; ++index)
			{
				boneRotations[index].Angle = 0f;
				boneRotations[index].AxisIndex = 0;
				boneRotations[index].SkeletonBoneIndex = ushort.MaxValue;
			}
			
			// !!! Keep this in sync with the shader.
			pawnEntry.BoneRotation0 = boneRotations[0];
			pawnEntry.BoneRotation1 = boneRotations[1];
			pawnEntry.BoneRotation2 = boneRotations[2];
			pawnEntry.BoneRotation3 = boneRotations[3];

			pawnEntry.PalettePixels = palette.PixelIndex;
			
			// Pose0 is seeded with the fallback clip at time 0 and full weight. InitPawnEntry
			// replaces the poses once the animator reports output motions.
			animatorOverrideController = animationAddOn.AnimatorOverrideControllerInstance;
			// Get Id of the AnimationClip in the OverriderController
			int clipId = animatorOverrideController.GetAnimationId(FallbackAnimationClip);
			
			// Init pawn entry and put it in the pawn manager.
			pawnEntry.Pose0.Time = 0f;
			pawnEntry.Pose0.AnimationId = (uint)clipId;
			pawnEntry.Pose0.Weight = 1f;
		}
		#endregion

		#region Audio

		/// <summary>
		/// previousTileIndex is passed by ref so the modifier can compare tiles across calls.
		/// Nothing happens when the modifier or the emitter is missing.
		/// </summary>
		public void ApplyAudioModifier(ref Vector3 position, TerrainPawnAudioModifier audioModifier)
		{
			if (audioModifier != null && AudioEmitter != null)
			{
				audioModifier.ApplyToAudioEmitter(ref position, AudioEmitter, ref previousTileIndex);
			}
		}

		/// <summary>
		/// Runs only in play mode. It looks for an emitter on this object, then in its children,
		/// and logs an error when none is found. With an emitter it sets the definition's material
		/// switch, if one is supplied, and starts the description's idle event, if any.
		/// </summary>
		protected void InitializeAudio()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			
			AudioEmitter = transform.GetComponent<AudioEmitter>();
			if (AudioEmitter == null)
			{
				AudioEmitter = this.transform.GetComponentInChildren<AudioEmitter>();
			}

			if (AudioEmitter == null)
			{
				Diagnostics.LogError(string.Format("In {0} Unable to find an {1} component", name, typeof(AudioEmitter)));
			}

			if (AudioEmitter != null)
			{
				var materialAudioSwitchResult = PresentationPawnDefinition.GetMaterialAudioSwitchHandle(true);
				if (materialAudioSwitchResult.AudioSwitchHandle != null)
				{
					AudioEmitter.SetSwitch(materialAudioSwitchResult.AudioSwitchHandle);
				}
				
				AudioEventHandle loopingMusicIfn = PresentationPawnDescription.IdleAudioEvent.Value;
				if (loopingMusicIfn != null)
				{
					AudioEmitter.PostEvent(loopingMusicIfn);
				}
			}
		}

		/// <summary>
		/// The audio scale slave is enabled only when a unit is given.
		/// </summary>
		private void InitializeAudioScale(PresentationUnit unit)
		{
			if (unit == null)
			{
				return;
			}
			
			audioScaleSlave.enabled = true;
		}
		
		/// <summary>
		/// Stops the idle event started by InitializeAudio, with zero transition time and constant
		/// interpolation.
		/// </summary>
		private void ReleaseAudio()
		{
			if (AudioEmitter != null)
			{
				AudioEventHandle loopingMusicEvent = PresentationPawnDescription.IdleAudioEvent.Value;
				if (loopingMusicEvent != null)
				{
					AudioEmitter.ExecuteActionOnEvent(loopingMusicEvent, AkActionOnEventType.AkActionOnEventType_Stop, 0, AkCurveInterpolation.AkCurveInterpolation_Constant);
				}
			}
		}
		
		[NonSerialized]
		public AudioEmitter AudioEmitter;
		/// <summary>
		/// FillSerializedFieldAndCreateNeededComponent sets this field, and InitializeAudioScale
		/// enables it.
		/// </summary>
		[SerializeField] private PawnAudioScaleSlave audioScaleSlave;

		/// <summary>
		/// SetVisualStatus sets this game parameter to 0 for a Dead or Hidden status and to 1
		/// otherwise.
		/// </summary>
		private static AudioGameParameterHandleReference visibilityRtpcReference = new AudioGameParameterHandleReference(new Cyrotor.Framework.Guid("340ede10b4faa874c94a297decab78e9"));

		#endregion

		#region Rotation, position & scale

		/// <summary>
		/// FillSerializedFieldAndCreateNeededComponent creates this collider, with its center and
		/// radius taken from the description.
		/// </summary>
		[SerializeField]
		public SphereCollider SphereCollider;

		[NonSerialized]
		public Transform Transform;
		
		#endregion

		#region Definition

		[NonSerialized]
		public PresentationPawnAbstractDefinition PresentationPawnDefinition;

		[NonSerialized]
		public PresentationPawnDescription PresentationPawnDescription;

		[NonSerialized]
		public IAlterationFireProjectileInfoProvider AlterationFireProjectileInfoProvider;

		[NonSerialized]
		public IAlterationImpactInfoProvider AlterationImpactInfoProvider;

		#endregion

		#region Fight
		
		[HideInInspector]
		public bool IsFighter;
		
		[NonSerialized]
		public ChoreographyCompatibilityFlag ChoreographyCompatibility;
		
		/// <summary>
		/// Returns None when no definition is assigned, for example after Release.
		/// </summary>
		public RLUDSFlag RLUDSRestriction
		{
			get
			{
				if (PresentationPawnDefinition != null)
				{
					return PresentationPawnDefinition.RLUDSRestriction;
				}

				return RLUDSFlag.None;
			}
		}

		private void InitializeFighter()
		{
			ChoreographyCompatibility = ComputeChoreographyCompatibility();
		}

		/// <summary>
		/// Starts with every flag set and clears OneVsOne for definitions without a range weapon;
		/// all other flags stay set.
		/// </summary>
		private ChoreographyCompatibilityFlag ComputeChoreographyCompatibility()
		{
			ChoreographyCompatibilityFlag compatibility = ~ChoreographyCompatibilityFlag.None;
			if (!PresentationPawnDefinition.HasRangeWeapon)
			{
				compatibility &= ~ChoreographyCompatibilityFlag.OneVsOne;
			}
			return compatibility;
		}

		/// <summary>
		/// The default hit volume is centered 1.2 units up and measures 0.10 by 0.35 by 0.10.
		/// </summary>
		[HideInInspector]
		public Bounds HitBounds = new Bounds(new Vector3(0.0f, 1.2f, 0.0f), new Vector3(0.10f, 0.35f, 0.10f));

		#endregion

		#region IInplaceLinkedListContent<PresentationSubPawn>

		/// <summary>
		/// PresentationSubPawnManager's list maintains these link fields; inList lets RegisterIFN
		/// and UnregisterIFN skip calls that would change nothing.
		/// </summary>
		PresentationSubPawn IInplaceLinkedListContent<PresentationSubPawn>.Next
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

		PresentationSubPawn IInplaceLinkedListContent<PresentationSubPawn>.Previous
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

		bool IInplaceLinkedListContent<PresentationSubPawn>.InList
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

		#endregion

		[NonSerialized]
		private PresentationSubPawn next;

		[NonSerialized]
		private PresentationSubPawn previous;
		
		[NonSerialized]
		private bool inList;

		/// <summary>
		/// An end date above zero marks a pending transition. Once that date has passed, start
		/// takes the end values with date -1 and the end date becomes 0, the idle marker. Then a
		/// queued status starts, a Dead sub pawn is released, or hidden is set from the status.
		/// When nothing was pending on entry the sub pawn unregisters. When a transition has just
		/// finished, it stays registered for one more call, which unregisters unless a new
		/// transition has begun.
		/// </summary>
		public void OnUpdate(bool fullGreyMode)
		{
			bool shouldUnregister = true;
			if (endShaderValues.Date > 0f)
			{
				shouldUnregister = false;
				if (Time.time > endShaderValues.Date)
				{
					startShaderValues = endShaderValues;
					startShaderValues.Date = -1f;
					endShaderValues.Date = 0f;
					if (chainNextStatus)
					{
						chainNextStatus = false;
						SetVisualStatus(nextVisualStatus);
					}
					else if (visualStatus == PresentationVisualStatus.Dead)
					{
						Release();
					}
					else
					{
						Hidden = visualStatus == PresentationVisualStatus.Hidden;
					}
				}
			}
			if (shouldUnregister)
			{
				UnregisterIFN();
			}
		}

		public void OnPresentationSubPawnManagerUnload()
		{
			// Only a sub pawn without a parent is destroyed, which includes one detached by
			// DeathDisappearance.
			if (transform.parent == null)
			{
				// Unused sub pawn designer (ex: fallback data).
				DestroyImmediate(gameObject);
			}
		}

		/// <summary>
		/// Gameplay override.
		/// E.g. Pawn dying, Pawn disappearing, Pawn fleeing...
		/// </summary>
		[NonSerialized]
		private PresentationVisualStatus visualStatus = PresentationVisualStatus.Hidden;

		public PresentationVisualStatus VisualStatus
		{
			get
			{
				return visualStatus;
			}
		}

		/// <summary>
		/// When true, this sub pawn should not be rendered at the moment (generally because its hidden
		/// by another sub pawn).
		/// </summary>
		private bool hidden = true;

		public bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				// Setting the current value does nothing. Showing enables the event interpreter
				// and registers with the manager; hiding only disables the interpreter and leaves
				// unregistration to OnUpdate.
				if (hidden != value)
				{
					hidden = value;
					if (!hidden)
					{
						if (mecanimEventInterpreter)
						{
							mecanimEventInterpreter.enabled = true;
						}
						RegisterIFN();
					}
					else
					{
						if (mecanimEventInterpreter)
						{
							mecanimEventInterpreter.enabled = false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Jumps straight to the status defaults: start is dated one second ago and end is dated
		/// now, so any interpolation already sits at the end values. It does not register, does not
		/// touch hidden or audio, and leaves a queued chained status in place.
		/// </summary>
		public void ForceVisualStatus(PresentationVisualStatus status)
		{
			if (visualConfig == null)
			{
				return;
			}

			float now = Time.time;
			visualStatus = status;
			startShaderValues = visualConfig.DefaultValue(status, now - 1f, primaryEmpireColor);
			endShaderValues = visualConfig.DefaultValue(status, now, primaryEmpireColor);
		}

		[NonSerialized]
		private bool visualStatusDefined;

		/// <summary>
		/// With chain false, or once the running transition has ended, a new transition starts from
		/// the values shown at this moment. With chain true during a running transition, the status
		/// is queued for OnUpdate, and a later queued status overwrites an earlier one. Example:
		/// switching from Standard to Dead at time 10, with a config duration of 2 seconds,
		/// interpolates to the Dead defaults dated 12. Setting the same status still registers with
		/// the manager.
		/// </summary>
		public void SetVisualStatus(PresentationVisualStatus status, bool chain = false)
		{
			if (visualConfig == null)
			{
				return;
			}

			visualStatusDefined = true;
			if (visualStatus != status)
			{
				float now = Time.time;
				// The idle end date of 0 always counts as ended here.
				if (endShaderValues.Date < now || !chain)
				{
					float duration = visualConfig.AnimationDuration(status, visualStatus);

					visualStatus = status;

					// Start transition from current state.
					startShaderValues = ShaderValues.Current(ref startShaderValues, ref endShaderValues, now);
					// Goto default state after animation duration (using proper primary empire color!).
					endShaderValues = visualConfig.DefaultValue(status, now + duration, primaryEmpireColor);

					// The larger value of the two ends decides. If either end has visibility,
					// hidden is cleared now; only when both ends are fully invisible is it set.
					// This happens only when an event interpreter exists.
					ShaderValues maxed = ShaderValues.Max(ref startShaderValues, ref endShaderValues);
					if (mecanimEventInterpreter)
					{
						if (maxed.Visibility > 0f)
						{
							// Need to be unhidden first for the revive animation to play.
							Hidden = false;
						}
						else
						{
							// Need to be hidden later because death animation has to play.
							Hidden = true;
						}
					}

					chainNextStatus = false;
				}
				else
				{
					nextVisualStatus = status;
					chainNextStatus = true;
				}

				// The parameter is set only once the emitter reports that it is initialized.
				if (AudioEmitter?.Initialized ?? false)
				{
					// Hide unused pawns.
					AudioEmitter.SetRTPCValue(visibilityRtpcReference.Value, status == PresentationVisualStatus.Dead || status == PresentationVisualStatus.Hidden ? 0f : 1f);
				}
			}
			RegisterIFN();
		}

		/// <summary>
		/// Sets the status without a transition. Both snapshots come from the status defaults with
		/// a white color; start is dated -1 and end 0, the idle marker, so OnUpdate sees nothing
		/// pending.
		/// </summary>
		protected void ResetVisualStatus(PresentationVisualStatus status)
		{
			if (visualConfig == null)
			{
				return;
			}

			visualStatus = status;
			startShaderValues = visualConfig.DefaultValue(status, -1f, Color.white);
			endShaderValues = visualConfig.DefaultValue(status, 0f, Color.white);
		}

		private PresentationSubPawnVisualConfig visualConfig;
		[NonSerialized]
		private bool visualModifierInitialized;

		/// <summary>
		/// Puts both snapshots in the idle state and clears hidden through the field, so the Hidden
		/// setter's interpreter and registration side effects do not run here.
		/// </summary>
		private void InitializeVisualModifier()
		{
			startShaderValues = new ShaderValues {Date = -1f, Color = Color.white};
			endShaderValues = new ShaderValues {Date = 0f, Color = Color.white};
			hidden = false;
			visualModifierInitialized = true;
			InitializeVisualStatus();
		}

		/// <summary>
		/// Needs both the visual config from ResolveDependencies and the snapshots from
		/// InitializeVisualModifier, and whichever of the two runs last triggers it. visualStatus
		/// is reset to Hidden first, so SetVisualStatus sees a change and starts a transition for
		/// any stored status other than Hidden.
		/// </summary>
		private void InitializeVisualStatus()
		{
			if (visualConfig == null || !visualModifierInitialized)
			{
				return;
			}

			if (visualStatusDefined)
			{
				PresentationVisualStatus status = visualStatus;
				visualStatus = PresentationVisualStatus.Hidden;
				SetVisualStatus(status);
			}
			else
			{
				SetVisualStatus(PresentationVisualStatus.Standard);
			}
		}

		/// <summary>
		/// Holds the status waiting for the running transition to end. SetVisualStatus sets it when
		/// chaining, and OnUpdate consumes it.
		/// </summary>
		private bool chainNextStatus;
		private PresentationVisualStatus nextVisualStatus;
		/// <summary>
		/// These are the endpoints of a transition. Date -1 on start and 0 on end mark the idle
		/// state; otherwise the shader values move from start to end between their dates.
		/// </summary>
		private ShaderValues startShaderValues;
		private ShaderValues endShaderValues;

		/// <summary>
		/// A snapshot of the shader-facing values at one date. Color alpha acts as a defined flag:
		/// Lerp blends colors only when both alphas are positive; otherwise it keeps whichever
		/// color is defined, or transparent black if neither is.
		/// </summary>
		public struct
		    ShaderValues
		{
			public float Date;
			public float Visibility;
			public float Opacity;
			public float Additive;
			public float PulseAdditive;
			public Color Color;

			/// <summary>
			/// Example: a start Visibility of 1 and an end Visibility of 0 at factor 0.25 gives
			/// 0.75. If only the end color has alpha, the result takes the end color unchanged
			/// instead of fading in from nothing.
			/// </summary>
			public static ShaderValues Lerp(ref ShaderValues start, ref ShaderValues end, float lerpFactor)
			{
				ShaderValues result;
				result.Date = Mathf.Lerp(start.Date, end.Date, lerpFactor);
				result.Visibility = Mathf.Lerp(start.Visibility, end.Visibility, lerpFactor);
				result.Opacity = Mathf.Lerp(start.Opacity, end.Opacity, lerpFactor);
				result.Additive = Mathf.Lerp(start.Additive, end.Additive, lerpFactor);
				result.PulseAdditive = Mathf.Lerp(start.PulseAdditive, end.PulseAdditive, lerpFactor);
				result.Color = new Color(0f, 0f, 0f, 0f);

				bool startColorDefined = start.Color.a > 0f;
				bool endColorDefined = end.Color.a > 0f;
				if (startColorDefined && endColorDefined)
				{
					result.Color = Color.Lerp(start.Color, end.Color, lerpFactor);
				}
				else if (startColorDefined)
				{
					result.Color = start.Color;
				}
				else if (endColorDefined)
				{
					result.Color = end.Color;
				}

				return result;
			}

			/// <summary>
			/// Used to ask whether any part of a transition is visible; the color is always white
			/// and carries no meaning.
			/// </summary>
			public static ShaderValues Max(ref ShaderValues start, ref ShaderValues end)
			{
				ShaderValues result;
				result.Date = Mathf.Max(start.Date, end.Date);
				result.Visibility = Mathf.Max(start.Visibility, end.Visibility);
				result.Opacity = Mathf.Max(start.Opacity, end.Opacity);
				result.Additive = Mathf.Max(start.Additive, end.Additive);
				result.PulseAdditive = Mathf.Max(start.PulseAdditive, end.PulseAdditive);
				result.Color = Color.white;
				return result;
			}

			/// <summary>
			/// Places the current Time.time within the transition: before the start it returns the
			/// start values, at or after the end it returns the end values, and in between it
			/// lerps. Example: start date 10, end date 12 and time 11 give a factor of 0.5. The
			/// result is stamped with the current time, so a new transition can start from the
			/// current state.
			/// </summary>
			public static ShaderValues Current(ref ShaderValues start, ref ShaderValues end, float date)
			{
				ShaderValues result = default(ShaderValues);
				float now = Time.time;
				if (now < start.Date)
				{
					result = start;
				}
				else if (now >= end.Date)
				{
					result = end;
				}
				else
				{
					float t = (now - start.Date) / (end.Date - start.Date);
					result = ShaderValues.Lerp(ref start, ref end, t);
				}
				result.Date = now;
				return result;
			}
		}
		#region Loading

		[NonSerialized]
		private PresentationSubPawnManager presentationSubPawnManager;

		/// <summary>
		/// On the first activation from CreateSubPawn the definition is still null, because
		/// Initialize runs after SetActive(true). So FastPrepared is set only when a Ranged sub
		/// pawn that is already initialized is re-enabled.
		/// </summary>
		protected void OnEnable()
		{
			LoadIFN();
			if (PresentationPawnDefinition != null && PresentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.Ranged)
			{
				PawnAnimator.SetBool(AnimationVariableNames.FastPrepared, true);
			}
		}

		/// <summary>
		/// The manager is looked up once and kept. Loading succeeds only when the base
		/// dependencies, the manager and its visual config are all present; a config lets
		/// InitializeVisualStatus apply a waiting status.
		/// </summary>
		protected override bool ResolveDependencies()
		{
			bool result = base.ResolveDependencies();
			presentationSubPawnManager = presentationSubPawnManager != null ? presentationSubPawnManager : RenderContextAccess.GetInstance<PresentationSubPawnManager>();
			visualConfig = presentationSubPawnManager?.PresentationSubPawnVisualConfig;
			if (visualConfig != null)
			{
				InitializeVisualStatus();
			}
			                               
			return result && presentationSubPawnManager != null && visualConfig != null;
		}
		
		protected override void Unload()
		{
			// The sub pawn leaves the manager's list before the base unload runs.
			UnregisterIFN();
			base.Unload();
		}

		protected override void OnDisable()
		{
			UnloadIFN();
		}

		private void RegisterIFN()
		{
			// Needs a manager, and does nothing while the sub pawn is already listed.
			if (!inList && presentationSubPawnManager != null)
			{
				presentationSubPawnManager.Register(this);
			}
		}

		private void UnregisterIFN()
		{
			// Uses Unity's object test, so a destroyed manager counts as absent.
			if (inList && presentationSubPawnManager)
			{
				presentationSubPawnManager.Unregister(this);
			}
		}

		#endregion


		public bool IsMount
		{
			// True only for the Cavalry and MammothRider profiles; false when there is no
			// definition.
			get { return PresentationPawnDefinition != null && (PresentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.Cavalry || PresentationPawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.MammothRider);; }
		}

		public enum CarouselDirection
		{
			/// <summary>
			/// Trigonometic steps the corner indices upward and Clockwise steps them downward,
			/// modulo 6.
			/// </summary>
			Clockwise,
			Trigonometic
		}

		/// <summary>
		/// Compute intermediate positions to perform a complete turn around a hexagon.
		/// </summary>
		public static void ComputeCavalryCarousel(WorldPosition around, WorldPosition from, CarouselDirection direction, List<Vector3> points)
		{
			// Walks all six corners, starting one step past the neighbour direction of from and
			// ending on that direction's own corner, with a midpoint before every corner after the
			// first. Example: with from in direction 2, Trigonometic visits corners 3, 4, 5, 0, 1,
			// 2 and Clockwise visits 1, 0, 5, 4, 3, 2, giving 11 points either way. The list is
			// appended to, not cleared.
			Hexagon.Direction neighborDirection = around.GetDirectionToNeighbour(from);
			Vector3 aroundAsVector = around.ToVector3();

			Vector3 hexagonCornerVector;
			Vector3 lastHexagonCornerVector = Vector3.zero;
			for (int index = 1; index <= 6; ++index)
			{
				int nextCornerDirection = (int) neighborDirection;
				if (direction == CarouselDirection.Trigonometic)
				{
					nextCornerDirection += index;
				}
				else
				{
					nextCornerDirection -= index;
					// Adding 6 before the modulo keeps the index non-negative, since index goes no
					// higher than 6.
					nextCornerDirection += 6;
				}
				nextCornerDirection %= 6;
				hexagonCornerVector = aroundAsVector;
				// The corner offsets are planar, so their y component goes to world z.
				hexagonCornerVector.x += HexagonMath.WorldHexagon.Points[nextCornerDirection].x;
				hexagonCornerVector.z += HexagonMath.WorldHexagon.Points[nextCornerDirection].y;
				// lastHexagonCornerVector starts at zero, so the first corner gets no midpoint
				// before it.
				if (!Mathf.Approximately(lastHexagonCornerVector.magnitude, 0f))
				{
					Vector3 middlePoint = (lastHexagonCornerVector + hexagonCornerVector) / 2f;
					points.Add(middlePoint);
				}
				points.Add(hexagonCornerVector);
				lastHexagonCornerVector = hexagonCornerVector;
			}
		}

		/// <summary>
		/// Compute intermediate positions for horseman hitting through a hexagon.
		/// </summary>
		/// <param name="addEntryPoint"> add a point middle between start point and 1st hexagon crossing point. </param>
		/// <param name="addMiddlePoints"> add a point middle between hexagon crossing points. </param>
		public static void ComputeCavalrySpearThrough(WorldPosition around, WorldPosition from, CarouselDirection direction, List<Vector3> points, Hexagon.Corner exitEdge = Hexagon.Corner.Southeast, bool addEntryPoint = true, bool addMiddlePoints = true)
		{
			// Builds a path that enters on the edge facing from, crosses to the opposite edge and
			// then follows the corners around. Example: direction 0, Trigonometic, Southeast exit,
			// with both options on, gives the entry midpoint of corners 5 and 0, the exit midpoint
			// of corners 2 and 3, then corners 4, 5 and 0, each preceded by a midpoint: 8 points
			// in all.
			Vector3 aroundAsVector = around.ToVector3();
			Hexagon.Direction neighborDirection = around.GetDirectionToNeighbour(from);
			int cornerIndex;
			Vector3 hexagonCornerVector;
			Vector3 currentHexagonCornerVector;
			if (addEntryPoint)
			{
				// Entering edge.
				cornerIndex = ((int) neighborDirection - 1 + 6) % 6;
				currentHexagonCornerVector = aroundAsVector;
				currentHexagonCornerVector.x += HexagonMath.WorldHexagon.Points[cornerIndex].x;
				currentHexagonCornerVector.z += HexagonMath.WorldHexagon.Points[cornerIndex].y;
				hexagonCornerVector = currentHexagonCornerVector;

				cornerIndex = (int) neighborDirection;
				currentHexagonCornerVector = aroundAsVector;
				currentHexagonCornerVector.x += HexagonMath.WorldHexagon.Points[cornerIndex].x;
				currentHexagonCornerVector.z += HexagonMath.WorldHexagon.Points[cornerIndex].y;
				hexagonCornerVector += currentHexagonCornerVector;
				hexagonCornerVector /= 2f;
				
				points.Add(hexagonCornerVector);
			}

			// Exiting edge.
			cornerIndex = ((int) neighborDirection + 2) % 6;
			currentHexagonCornerVector = aroundAsVector;
			currentHexagonCornerVector.x += HexagonMath.WorldHexagon.Points[cornerIndex].x;
			currentHexagonCornerVector.z += HexagonMath.WorldHexagon.Points[cornerIndex].y;
			hexagonCornerVector = currentHexagonCornerVector;

			cornerIndex = ((int) neighborDirection + 3) % 6;
			currentHexagonCornerVector = aroundAsVector;
			currentHexagonCornerVector.x += HexagonMath.WorldHexagon.Points[cornerIndex].x;
			currentHexagonCornerVector.z += HexagonMath.WorldHexagon.Points[cornerIndex].y;
			hexagonCornerVector += currentHexagonCornerVector;
			hexagonCornerVector /= 2f;

			points.Add(hexagonCornerVector);

			Vector3 lastVector = hexagonCornerVector;

			// The default is three corners. Southwest adds one when Clockwise and drops one when
			// Trigonometic, Northeast does the reverse, and any other exitEdge keeps three.
			int nbCorners = 3;
			switch (exitEdge)
			{
				case Hexagon.Corner.Southwest:
					if (direction == CarouselDirection.Clockwise)
					{
						nbCorners++;
					}
					else
					{
						nbCorners--;
					}
					break;
				case Hexagon.Corner.Northeast:
					if (direction == CarouselDirection.Clockwise)
					{
						nbCorners--;
					}
					else
					{
						nbCorners++;
					}
					break;
			}

			// Corner points
			for (int index = 1; index <= nbCorners; ++index)
			{
				cornerIndex = (int) neighborDirection + 3;
				if (direction == CarouselDirection.Trigonometic)
				{
					cornerIndex += index;
				}
				else
				{
					cornerIndex -= index;
					cornerIndex += 6;
				}
				cornerIndex %= 6;
				currentHexagonCornerVector = aroundAsVector;
				currentHexagonCornerVector.x += HexagonMath.WorldHexagon.Points[cornerIndex].x;
				currentHexagonCornerVector.z += HexagonMath.WorldHexagon.Points[cornerIndex].y;

				if (addMiddlePoints)
				{
					// Middle points
					hexagonCornerVector = (lastVector + currentHexagonCornerVector) / 2f;
					points.Add(hexagonCornerVector);
				}

				points.Add(currentHexagonCornerVector);
				lastVector = currentHexagonCornerVector;
			}
		}

		internal static void ComputeMovePath(PresentationPawn pawn, WorldPosition from, WorldPosition to, List<Vector3> smoothPoints)
		{
			// Adds points only when the pawn must turn by more than 90 degrees toward to;
			// otherwise smoothPoints is left untouched. The detour starts from the neighbour
			// behind the pawn's facing and loops through from with ComputeCavalrySpearThrough,
			// without entry or middle points.
			float destinationAngle = from.GetHexagonAngleToNeighbour(to);
			float deltaAngle = Mathf.DeltaAngle(pawn.Transform.eulerAngles.y, destinationAngle);
			
			if (Mathf.Abs(deltaAngle) > 90f)
			{
				// Change of direction.
				// Can happen if old pawn settings becomes invalid in new pawn settings.
				Hexagon.Direction pawnDirection = WorldPosition.GetDirectionFromAngleInDegree(pawn.Transform.eulerAngles.y);
				WorldPosition startPosition = from.GetNeighbour((Hexagon.Direction)(((int)pawnDirection + 3) % 6));
				
				int frontWidth = pawn.PresentationUnit.GetFrontRowWidth();
				CarouselDirection carouselDirection = CarouselDirection.Clockwise;
				// The front width is halved by integer division. Example: a width of 5 gives 2, so
				// columns 2 to 4 go Trigonometic and columns 0 and 1 go Clockwise.
				if (pawn.FormationColumn >= frontWidth / 2)
				{
					carouselDirection = CarouselDirection.Trigonometic;
				}
				
				// When pawns go around the target, they can go through the from hexagon on the right or on the left.
				Hexagon.Corner exitEdge = Hexagon.Corner.Southeast;
				// The sign of the turn picks the side: a negative delta exits Southwest and a
				// positive one exits Northeast.
				if (deltaAngle < 0f)
				{
					exitEdge = Hexagon.Corner.Southwest;
				}
				else if (deltaAngle > 0f)
				{
					exitEdge = Hexagon.Corner.Northeast;
				}
				ComputeCavalrySpearThrough(from, startPosition, carouselDirection, smoothPoints, exitEdge, addEntryPoint: false, addMiddlePoints: false);
			}
		}

		#region Disappear

		/// <summary>
		/// Moving to a destination then hide? Or just hide?
		/// </summary>
		private Vector3 disappearDestination = Vector3.zero;

		/// <summary>
		/// Holds the last phase given to SetMovementPhase, compared to skip repeated calls.
		/// </summary>
		private UnitMovementPhase disappearMovementPhase;

		/// <summary>
		/// Tile memory for ApplyAudioModifier, starting at -1.
		/// </summary>
		[NonSerialized]
		private int previousTileIndex = -1;

		/// <summary>
		/// Must be called!
		/// </summary>
		private void SetMovementPhase(UnitMovementPhase phase)
		{
			// Only a change of phase reaches RefreshMovementPhaseAnimation, so Finished stops the
			// movement once.
			if (disappearMovementPhase != phase)
			{
				disappearMovementPhase = phase;
				RefreshMovementPhaseAnimation(phase);
			}
		}

		private void RefreshMovementPhaseAnimation(UnitMovementPhase phase)
		{
			// Only Finished acts: it clears the Moving flag and both move axes.
			switch (phase)
			{
				case UnitMovementPhase.Steady:
					break;
				case UnitMovementPhase.Acceleration:
					// Nothing, implicit
					break;
				case UnitMovementPhase.Finished:
					StopMovement();
					break;
			}
		}

		private void StopMovement()
		{
			PawnAnimator.SetBool(AnimationVariableNames.Moving, false);
			PawnAnimator.SetFloat(AnimationVariableNames.MoveX, 0f);
			PawnAnimator.SetFloat(AnimationVariableNames.MoveY, 0f);
		}

		private void SetDisappearMetaState()
		{
			// Sets the animator flags for leaving the fight: no clash, safe, not prepared and not
			// fighting.
			PawnAnimator.SetBool(AnimationVariableNames.Clash, false);
			PawnAnimator.SetBool(AnimationVariableNames.Safe, true);
			PawnAnimator.SetBool(AnimationVariableNames.Prepared, false);
			PawnAnimator.SetBool(AnimationVariableNames.Fighting, false);
		}

		#endregion

		#region Mecanim free events

		/// <summary>
		/// Do we have mecanim event related to those hashes? 
		/// Optimization: Mecanim events that should run constantly are already registered, this is to check if we can start a new event.
		/// Optimization: OK
		/// </summary>
		[NonSerialized]
		public HashSet<int> FreeEventHashes = new HashSet<int>();

		/// <summary>
		/// Holds the last FireProjectile event of the simple attack state, found by
		/// FillSimpleAttackMecanimEvent; it stays unchanged when none exists.
		/// </summary>
		[NonSerialized]
		public MecanimEvent SimpleAttackMecanimEvent;

		/// <summary>
		/// InitAmpliAnimation copies this from the add-on's SimpleAttackDuration.
		/// </summary>
		[NonSerialized]
		public float SimpleAttackClipDuration;

		/// <summary>
		/// The full path hash of the animator state whose events FillSimpleAttackMecanimEvent
		/// inspects.
		/// </summary>
		private static int simpleAttackStateFullNameHash = Animator.StringToHash("Clash.[SM]_Attack.Simple Attack");

		public bool AcceptsFreeEventHash(int hash)
		{
			// Answers from the set built by FillFreeEventHashes, which stays empty until
			// ApplyMecanimEventInterpreter runs.
			return FreeEventHashes.Contains(hash);
		}

		public void StartFreeEvent(int nameHash)
		{
			// Both free event calls do nothing without an interpreter.
			if (mecanimEventInterpreter != null)
			{
				mecanimEventInterpreter.StartFreeEvent(nameHash);
			}
		}

		public void StopFreeEvent(int nameHash)
		{
			if (mecanimEventInterpreter != null)
			{
				mecanimEventInterpreter.StopFreeEvent(nameHash);
			}
		}

		private static readonly int AliveFreeEventHash = Animator.StringToHash("Event_Alive");

		public void SetAliveFreeEvent(bool isAlive)
		{
			int aliveFreeEventHash = AliveFreeEventHash;
			// Does nothing unless the sub pawn's event data declares the alive event; otherwise it
			// starts or stops that event.
			if (!AcceptsFreeEventHash(aliveFreeEventHash))
			{
				return;
			}
			if (isAlive)
			{
				StartFreeEvent(aliveFreeEventHash);
			}
			else
			{
				StopFreeEvent(aliveFreeEventHash);
			}
		}

		private void FillFreeEventHashes(MecanimEventData med)
		{
			// Rebuilds the set from the event data's free events. It keeps only those that the
			// shared MecanimEventDataCollection knows and stores the hash the collection reports
			// for them; unknown names are dropped.
			FreeEventHashes.Clear();
			MecanimEventDataCollection.Instance();

			MecanimEventDataCollection startingEventDatabase = MecanimEventDataCollection.Instance();
			for (int index = 0, count = med.FreeEvents.Length; index < count; index++)
			{
				int freeEventNameHash = med.FreeEvents[index].EventNameHash;
				int freeEventInfoIndex = startingEventDatabase.IndexOfFreeEventInfo(freeEventNameHash);
				if (freeEventInfoIndex >= 0)
				{
					ref var freeEventInfo = ref startingEventDatabase.FreeEventInfos[freeEventInfoIndex];
					FreeEventHashes.Add(freeEventInfo.EventNameHash());
				}
			}
		}

		private void FillSimpleAttackMecanimEvent(MecanimEventData med)
		{
			// Scans every entry matching the simple attack state; when several FireProjectile
			// events exist, the last one scanned wins.
			for (int index = 0, count = med.Data.Length; index < count; index++)
			{
				MecanimEventData.MecanimEntry mecanimEntry = med.Data[index];
				if (mecanimEntry.NameHash == simpleAttackStateFullNameHash)
				{
					for (int eventIndex = 0, eventCount = med.Data[index].Events.Length; eventIndex < eventCount; eventIndex++)
					{
						MecanimEvent mecanimEvent = mecanimEntry.Events[eventIndex];
						if (mecanimEvent.Alteration.AlterationType == MecanimEvent.AlterationType.FireProjectile)
						{
							SimpleAttackMecanimEvent = mecanimEvent;
						}
					}
				}
			}
		}

		#endregion

		#region Augmented Misc

		public UnityEngine.Vector3 CenterPos
		{
			get
			{
				// The description's center point, moved into world space by the current transform.
				return Transform.TransformPoint(PresentationPawnDescription.Center);
			}
		}

		public Cyrotor.Mercury.Data.World.ProjectileAsset Projectile
		{
			get
			{
				return projectile;
			}
		}

		public Cyrotor.Mercury.Data.World.ProjectileAsset SecondProjectile
		{
			get
			{
				return secondProjectile;
			}
		}

		[UnityEngine.SerializeField]
		private Cyrotor.Mercury.Animation.MecanimEventInterpreter mecanimEventInterpreter;

		public Cyrotor.Mercury.Animation.MecanimEventInterpreter MecanimEventInterpreter
		{
			get
			{
				return mecanimEventInterpreter;
			}
		}

		/// <summary>
		/// Copy of the original character palette that needs to stay assigned for per-prefab coupling
		/// </summary>
		[NonSerialized]
		private ICharacterPalette characterPalette;

		/// <summary>
		/// Projectile generated in Definition
		/// </summary>
		[NonSerialized]
		private ProjectileAsset projectile;

		/// <summary>
		/// Projectile generated in Definition (when missione entry is there)
		/// </summary>
		[NonSerialized]
		private ProjectileAsset secondProjectile;

		/// <summary>
		/// The empire colors default to red, blue and green until ApplyCharacterPalette or
		/// SetEmpireColor replaces them. SetVisualStatus uses the primary color for the status
		/// defaults.
		/// </summary>
		[NonSerialized]
		private Color primaryEmpireColor = Color.red;

		[NonSerialized]
		private Color secondaryEmpireColor = Color.blue;

		[NonSerialized]
		private Color tertiaryEmpireColor = Color.green;

		public void SetEmpireColor(Color primaryColor, Color secondaryColor, Color tertiaryColor)
		{
			// A transition already running keeps the old primary color in its snapshots until the
			// next status change.
			primaryEmpireColor = primaryColor;
			secondaryEmpireColor = secondaryColor;
			tertiaryEmpireColor = tertiaryColor;

			AmpliAnimationSetEmpireColor(primaryColor, secondaryColor, tertiaryColor);
		}

		#endregion

		#region Final

		public Animation.TRS GetBoneTRS(string boneName)
		{
			// Refreshes pawnEntry from the current transform and animator without submitting it,
			// then asks AnimationManager for the bone. An empty name returns the transform itself;
			// an unknown bone logs an error and returns the same.
			Animation.PresentationPawnDefinitionAddOn animationDefinitionAddOn = Animation.PresentationPawnDefinitionAddOn.GetOrCreateAddOn(PresentationPawnDefinition);
			Animation.PawnManager pawnManager = Animation.PawnManager.Instance;
			
			Animation.TRS objectSpace = new Animation.TRS(Transform);
			if (string.IsNullOrEmpty(boneName))
			{
				return objectSpace;
			}
			int boneIndex = animationDefinitionAddOn.Skeleton.GetBoneIndex(boneName);
			if (boneIndex < 0)
			{
				Diagnostics.LogError("Unable to find bone " + boneName + " in " + PresentationPawnDefinition.name + ".");
				return objectSpace;
			}
			InitPawnEntry(pawnManager, false, ref objectSpace);
			return AnimationManager.Instance.GetBoneTRS(ref pawnEntry, (uint) boneIndex);
		}
		
		public void SetTerrainElevationResolverRequestIndex(int index)
		{
			// Stored in the entry and sent with it on the next submission.
			pawnEntry.TerrainElevationResolverRequestIndex = index;
		}

		public virtual void LateUpdate()
		{
			// Skipped when hidden, without a PawnManager, or when the position falls outside the
			// viewport widened by 0.1 on each side. Example: a viewport x of -0.05 is still
			// submitted, but -0.15 is not.
			wasVisible = false;
			if (hidden)
			{
				return;
			}

			PawnManager pawnManager = PawnManager.Instance;
			if (pawnManager == null)
			{
				return;
			}

			Animation.TRS objectSpace = new Animation.TRS(Transform);

			// Skip sub pawns outside of the camera view (with a small margin).
			Vector3 viewportPosition = pawnManager.Camera.WorldToViewportPoint(objectSpace.Translation);
			float viewportMargin = 0.1f;
			if (viewportPosition.x < -viewportMargin || viewportPosition.y < -viewportMargin || viewportPosition.x > 1f + viewportMargin || viewportPosition.y > 1f + viewportMargin)
			{
				return;
			}

			wasVisible = true;
			InitPawnEntry(pawnManager, true, ref objectSpace);
		}

		public void InitPawnEntry(PawnManager pawnManager, bool addToPawnManager, ref Animation.TRS objectSpace)
		{
			// Builds the frame's entry in four steps: shader factors from the transition, up to
			// PoseCount weighted poses from the animator, bone rotation angles, and late fixes for
			// the descriptor id and palette. It submits the entry only when addToPawnManager is
			// true.
			pawnEntry.ObjectSpace = objectSpace;

			// Shader values.
			if (lastShaderValueTime != endShaderValues.Date)
			{
				// Recomputed only when the end date differs from the stored value. During a
				// transition the stored value is the time of the last run, so it differs each
				// frame; when idle both are 0 and the work is skipped. Past the end date the end
				// values are used as they are.
				float now = Time.time;
				ShaderValues currentShaderValues = endShaderValues;
				if (now < endShaderValues.Date)
				{
					currentShaderValues = ShaderValues.Current(ref startShaderValues, ref endShaderValues, now);
				}
				pawnEntry.AdditiveColor = PawnManager.PawnEntry.EncodeColorUint(currentShaderValues.Color);
				// Visibility is inverted for the shader: a Visibility of 0.25 gives a HideFactor
				// of 0.75.
				pawnEntry.HideFactor = 1f - currentShaderValues.Visibility;
				pawnEntry.AdditiveFactor = currentShaderValues.Additive;
				pawnEntry.PulseAdditiveFactor = currentShaderValues.PulseAdditive;
				lastShaderValueTime = endShaderValues.Date > 0f ? now : 0f;
			}

			// Animation poses.
			float totalWeight = 0f;
			int poseCount = 0;
			byte outputMotionCount = 0;
			PawnAnimator.FillOutputFrom(ref sharedOutputMotionArray, ref outputMotionCount);
			for (int index = 0; index < outputMotionCount; ++index)
			{
				ref OutputMotion outputMotion = ref sharedOutputMotionArray[index];
				// Motions with a weight of 0.01 or less, and clips unknown to AnimationManager,
				// are ignored.
				if (outputMotion.Weight > 0.01f)
				{
					int animationId = AnimationManager.Instance.GetAnimationId(ref outputMotion.AnimationClipGuid);
					if (animationId >= 0)
					{
						if (poseCount < PawnManager.PawnEntry.PoseCount)
						{
							// Only the previous slot is checked, so the same clip at the same time
							// is merged only when the two motions are consecutive.
							if (poseCount > 0 && pawnEntryPoses[poseCount - 1].AnimationId == animationId && pawnEntryPoses[poseCount - 1].Time == outputMotion.NormalizedTime)
							{
								// Same clip at the same time: merge the weights.
								pawnEntryPoses[poseCount - 1].Weight += outputMotion.Weight;
								totalWeight += outputMotion.Weight;
							}
							else
							{
								ref PawnManager.PawnEntryPose pose = ref pawnEntryPoses[poseCount];
								pose.AnimationId = (uint)animationId;
								pose.Time = outputMotion.NormalizedTime;
								pose.Weight = outputMotion.Weight;
								totalWeight += outputMotion.Weight;
								poseCount++;
							}
						}
						else
						{
							// No slot left: replace the lightest pose if the new one weighs more.
							float lightestWeight = 1f;
							// The search starts from a weight of 1, so only poses lighter than 1
							// are candidates. totalWeight gains the difference between the new
							// weight and the removed one.
							int lightestIndex = -1;
							for (int poseIndex = 0; poseIndex < PawnManager.PawnEntry.PoseCount; ++poseIndex)
							{
								float weight = pawnEntryPoses[poseIndex].Weight;
								if (weight < lightestWeight)
								{
									lightestIndex = poseIndex;
									lightestWeight = weight;
								}
							}

							if (lightestWeight < outputMotion.Weight)
							{
								ref PawnManager.PawnEntryPose pose = ref pawnEntryPoses[lightestIndex];
								pose.AnimationId = (uint)animationId;
								pose.Time = outputMotion.NormalizedTime;
								pose.Weight = outputMotion.Weight;
								totalWeight += pose.Weight - lightestWeight;
							}
						}
					}
				}
			}

			if (poseCount == 0)
			{
				// When there is no motion at all, a warning is logged and the entry keeps its
				// previous poses. Otherwise the first motion is used at full weight, even when its
				// weight was below the threshold.
				if (outputMotionCount == 0)
				{
					Diagnostics.LogWarning("In " + (PresentationPawnDefinition?.name ?? string.Empty) + " no animation available.");
				}
				else
				{
					// Fall back on the first output motion.
					ref OutputMotion firstOutputMotion = ref sharedOutputMotionArray[0];
					ref PawnManager.PawnEntryPose firstPose = ref pawnEntryPoses[poseCount];
					int animationId = AnimationManager.Instance.GetAnimationId(ref firstOutputMotion.AnimationClipGuid);
					firstPose.AnimationId = (uint)animationId;
					firstPose.Time = firstOutputMotion.NormalizedTime;
					firstPose.Weight = 1f;
					totalWeight += firstPose.Weight;
					poseCount++;
				}
			}

			if (poseCount > 0)
			{
				// Normalize the weights and clear the unused poses.
				for (int poseIndex = 0; poseIndex < PawnManager.PawnEntry.PoseCount; ++poseIndex)
				{
					ref PawnManager.PawnEntryPose pose = ref pawnEntryPoses[poseIndex];
					if (poseIndex < poseCount)
					{
						// Example: the same clip at the same time twice, at 0.6 each, merges to
						// 1.2; with another clip at 0.3, totalWeight is 1.5 and the weights become
						// 0.8 and 0.2. Slots past poseCount are zeroed, so values left by another
						// sub pawn in the shared array do not carry over.
						pose.Weight = totalWeight > 0f ? pose.Weight / totalWeight : 1f;
					}
					else
					{
						pose.AnimationId = 0;
						pose.Time = 0f;
						pose.Weight = 0f;
					}
				}

				// Copies slots 0 to 8 into the entry's nine pose fields.
				pawnEntry.Pose0 = pawnEntryPoses[0];
				pawnEntry.Pose1 = pawnEntryPoses[1];
				pawnEntry.Pose2 = pawnEntryPoses[2];
				pawnEntry.Pose3 = pawnEntryPoses[3];
				pawnEntry.Pose4 = pawnEntryPoses[4];
				pawnEntry.Pose5 = pawnEntryPoses[5];
				pawnEntry.Pose6 = pawnEntryPoses[6];
				pawnEntry.Pose7 = pawnEntryPoses[7];
				pawnEntry.Pose8 = pawnEntryPoses[8];
			}

			// Rotation.
			int boneRotationCount = 0;
			// Uses the same order and cap as InitAmpliAnimation; rotation transforms provide their
			// local y angle.
			int rotationTransformInfoCount = RotationTransformInfos?.Length ?? 0;
			for (int index = 0; index < rotationTransformInfoCount; ++index)
			{
				if (boneRotationCount < PawnManager.PawnEntry.BoneRotationCount)
				{
					boneRotationAngle[boneRotationCount] = RotationTransformInfos[index].RotationTransform.localEulerAngles.y;
					boneRotationCount++;
				}
			}

			int runtimeWheelCount = runtimeWheels?.Length ?? 0;
			for (int index = 0; index < runtimeWheelCount; ++index)
			{
				if (boneRotationCount < PawnManager.PawnEntry.BoneRotationCount)
				{
					// Each wheel advances by the distance traveled since its previous update, and
					// a wheel beyond the slot cap is not updated.
					runtimeWheels[index].Update(ref PresentationPawnDescription.WheelInfos[index], ref pawnEntry.ObjectSpace);
					boneRotationAngle[boneRotationCount] = runtimeWheels[index].Angle;
					boneRotationCount++;
				}
			}

			for (int index = boneRotationCount; index < PawnManager.PawnEntry.BoneRotationCount; ++index)
			{
				boneRotationAngle[index] = 0f;
			}

			// !!! Keep this in sync with the shader.
			pawnEntry.BoneRotation0.Angle = boneRotationAngle[0];
			pawnEntry.BoneRotation1.Angle = boneRotationAngle[1];
			pawnEntry.BoneRotation2.Angle = boneRotationAngle[2];
			pawnEntry.BoneRotation3.Angle = boneRotationAngle[3];

			// A descriptor id of -1 means no PawnManager existed during InitAmpliAnimation. The id
			// returned here is stored, so the registration happens only once.
			if (pawnEntry.PawnDescriptorId == -1)
			{
				pawnEntry.PawnDescriptorId = pawnManager?.RegisterPawnDefinition(PresentationPawnDefinition, AnimationManager.Instance) ?? -1;
			}

			// A palette location with both coordinates zero is treated as unassigned, so the
			// palette is loaded and read again.
			if (pawnEntry.PalettePixels.x == 0 && pawnEntry.PalettePixels.y == 0)
			{
				ICharacterPalette palette = PresentationPawnDefinition;
				if (!palette.Loaded)
				{
					(CharacterPaletteManagerAsset.Instance)?.LoadPaletteIFN(PresentationPawnDefinition);
				}
				pawnEntry.PalettePixels = palette.PixelIndex;
			}

			if (addToPawnManager && pawnManager != null)
			{
				pawnManager.AddPawnEntry(ref pawnEntry);
			}
		}

		#endregion


		/// <summary>
		/// Read from the add-on's FrameSync flag in InitAmpliAnimation.
		/// </summary>
		[NonSerialized]
		public bool SynchronizeAnimationFrameWithOthers;
		
		#region Original

		/// <summary>
		/// Holds one entry per description rotation bone, each pointing at a child transform
		/// created for it; null when the description has none.
		/// </summary>
		public RotationTransformInfo[] RotationTransformInfos;
		private RuntimeWheel[] runtimeWheels;

		/// <summary>
		/// Holds the rolling state of one wheel: the accumulated angle in degrees and the last
		/// world position of its description point.
		/// </summary>
		struct RuntimeWheel
		{
			public float Angle;
			public Vector3 WorldPosition;

			public RuntimeWheel(ref PresentationPawnDescription.WheelInfo wheelInfo, ref Matrix4x4 localToWorld)
			{
				Angle = 0f;
				WorldPosition = localToWorld.MultiplyPoint(wheelInfo.Position);
			}

			public void Update(ref PresentationPawnDescription.WheelInfo wheelInfo, ref Cyrotor.Mercury.Animation.TRS localToWorld)
			{
				Vector3 worldPosition = localToWorld.Transform(ref wheelInfo.Position);
				float length = (WorldPosition - worldPosition).magnitude;
				// Example: moving 2 units with WheelTurnsPerUnit 4 adds 360 * 2 / 4 = 180 degrees.
				// Only distance counts, not direction, and the angle accumulates without wrapping.
				Angle += 360f * length / wheelInfo.WheelTurnsPerUnit;
				WorldPosition = worldPosition;
			}
		}
		
		/// <summary>
		/// Call this method only once when creating the pawn view.
		/// </summary>
		private static PresentationSubPawn FillSerializedFieldAndCreateNeededComponent(
			GameObject gameObject, PresentationPawnDescription pawnDescription)
		{
			// Adds the components the sub pawn needs and wires them into its fields, while
			// CreateSubPawn keeps the GameObject inactive. The emitter takes the description's
			// entity name, and the interpreter takes its audio cut-off distance.
			var audioEmitter = gameObject.AddComponent<AudioEmitter>();
			audioEmitter.EntityName = pawnDescription.AudioEntityName;
			audioEmitter.SetOptimisationValue(1f, true);
			
			gameObject.AddComponent<AlterationController>();

			var mecanimEventInterpreter = gameObject.AddComponent<MecanimEventInterpreter>();
			mecanimEventInterpreter.AudioCutOffDistance = pawnDescription.AudioCutOffDistance;
			
			var presentationSubPawn = gameObject.AddComponent<PresentationSubPawn>();

			// Init PresentationSubPawn
			presentationSubPawn.Transform = gameObject.transform;
			presentationSubPawn.AudioEmitter = audioEmitter;
			presentationSubPawn.mecanimEventInterpreter = mecanimEventInterpreter;

			int rotationTransformCount = pawnDescription.RotationTransformInfos?.Length ?? 0;
			presentationSubPawn.RotationTransformInfos = rotationTransformCount > 0 ? new RotationTransformInfo[rotationTransformCount] : null;
			for (int index = 0; index < rotationTransformCount; ++index)
			{
				ref PresentationPawnDescription.RotationTransformInfo info = ref pawnDescription.RotationTransformInfos[index];
				// Each bone object is named after the description bone, so InitAmpliAnimation can
				// find the skeleton bone by name. It keeps the description's local position and
				// world euler angles.
				GameObject boneObject = new GameObject(info.BoneName);
				Transform transform = boneObject.transform;
				transform.parent = presentationSubPawn.Transform;
				transform.localPosition = info.Position;
				transform.eulerAngles = info.EulerAngles;
				presentationSubPawn.RotationTransformInfos[index] = new RotationTransformInfo(
					transform, info.InverseDirection, info.ForbiddenZone);
			}
			var sphereCollider = gameObject.AddComponent<SphereCollider>();
			sphereCollider.center = pawnDescription.SphereColliderCenter;
			sphereCollider.radius = pawnDescription.SphereColliderRadius;
			presentationSubPawn.SphereCollider = sphereCollider;

			var audioScaleSlave = gameObject.AddComponent<PawnAudioScaleSlave>();
			presentationSubPawn.audioScaleSlave = audioScaleSlave;

			return presentationSubPawn;
		}

		private void ApplyDefinition(PresentationPawnAbstractDefinition definition)
		{
			// Every skinned mesh renderer under the object is switched off, leaving the display to
			// the entry given to PawnManager. A projectile is null when its reference has no guid.
			SkinnedMeshRenderer[] renderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers)
			{
				skinnedMeshRenderer.enabled = false;
			}
			PresentationPawnDefinition = definition;
			PresentationPawnDescription = definition.Description.Value;
			
			AnimationCapabilities = definition.GetAnimationCapabilitiesFromProfile();
			projectile = definition.Projectile.Guid.IsNull ? null : definition.Projectile.Value;
			secondProjectile = definition.SecondProjectile.Guid.IsNull ? null : definition.SecondProjectile.Value;
		}

		private void ApplyMecanimEventInterpreter()
		{
			// Runs only in play mode. It loads the animator's event data into the interpreter and
			// derives the free event set and the simple attack event from it; without data only a
			// warning is logged.
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			if (PawnAnimator.MecanimEventData != null)
			{
				mecanimEventInterpreter.Load(PawnAnimator.MecanimEventData, PawnAnimator, this);
				FillFreeEventHashes(PawnAnimator.MecanimEventData);
				FillSimpleAttackMecanimEvent(PawnAnimator.MecanimEventData);
			}
			else
			{
				Diagnostics.LogWarning(string.Format("No mecanim event data for {0}", this));
			}
		}

		private void ApplyCharacterPalette(ICharacterPalette characterPaletteValue, ref Color primaryColor, ref Color secondaryColor, ref Color tertiaryColor, ref Color skinColor, ref Color hairFirstColor, ref Color hairSecondColor)
		{
			// Keeps the palette and the empire colors, and loads the palette manager asset when a
			// palette is given and the asset is not loaded yet.
			characterPalette = characterPaletteValue;
			primaryEmpireColor = primaryColor;
			secondaryEmpireColor = secondaryColor;
			tertiaryEmpireColor = tertiaryColor;

			if (characterPalette != null)
			{
				CharacterPaletteManagerAsset characterPaletteManagerAsset = CharacterPaletteManagerAsset.Instance;
				if (characterPaletteManagerAsset && !characterPaletteManagerAsset.Loaded)
				{
					// It may be not loaded for example in the title screen.
					characterPaletteManagerAsset.LoadIFN();
				}
			}
		}

		/// <summary>
		/// Create and initialize a sub pawn.
		/// </summary>
		public static PresentationSubPawn CreateSubPawn(PresentationPawnAbstractDefinition pawnDefinition,
			PresentationPawn pawn,
			PresentationUnit unit,
			int subPawnIndex,
			Vector3 offset,
			bool initializeAudio)
		{
			PresentationPawnDefinitionLoader.LoadPresentationPawnDefinition(pawnDefinition);

			// Colors stay white unless the game snapshot has empire data and the empire index is
			// non-negative. Skin and hair come from the color controller under the same index
			// condition.
			int empireIndex = unit.EmpireIndex;
			Color primaryColor = Color.white;
			Color secondaryColor = Color.white;
			Color tertiaryColor = Color.white;
			Color skinColor = Color.white;
			Color hairFirstColor = Color.white;
			Color hairSecondColor = Color.white;
			if (Snapshots.GameSnapshot?.PresentationData != null && empireIndex >= 0)
			{
				primaryColor = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].PrimaryColor;
				secondaryColor = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].SecondaryColor;
				tertiaryColor = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].TertiaryColor;
			}

			if (Presentation.PresentationPawnColorController != null && empireIndex >= 0)
			{
				Presentation.PresentationPawnColorController.GetPawnColors(empireIndex, out skinColor, out hairFirstColor, out hairSecondColor);
			}

			Transform aiPawnTransform = pawn.Transform;

			// A chariot hangs from the pawn's chariot pivot; without one, an error is logged and
			// the pawn's own transform is used.
			if (pawnDefinition.AnimationCapabilityProfile == PawnAnimationCapabilityProfileType.Chariot)
			{
				if (pawn.ChariotPivot != null)
				{
					aiPawnTransform = pawn.ChariotPivot;
				}
				else
				{
					Diagnostics.LogError(string.Format("Unable to attach ChariotMount {0} to a pivot on Pawn {1}", pawnDefinition.Name, pawn.name));
				}
			}

			// The name combines the unit GUID, the pawn id and the sub pawn index; sub pawn 1 of
			// pawn 7 ends with "-7-1'".
			string pawnName = string.Format("'{0}-{1}-{2}'", unit.GUID, pawn.PawnId, subPawnIndex);
			GameObject pawnGameObject = new GameObject(pawnName + "- " + pawnDefinition.Name);
			// The object stays inactive until its components and fields are filled, so OnEnable
			// and loading run after that. Activation still comes before Initialize.
			pawnGameObject.SetActive(false);
			pawnGameObject.transform.parent = aiPawnTransform;
			pawnGameObject.transform.localPosition = Vector3.zero;
			pawnGameObject.transform.localRotation = Quaternion.identity;

			PresentationSubPawn presentationSubPawn = FillSerializedFieldAndCreateNeededComponent(pawnGameObject, pawnDefinition.Description.Value);
			pawnGameObject.SetActive(true);

			// The offset is applied after Initialize, in local space.
			presentationSubPawn.Initialize(unit, pawn, pawnName, pawnDefinition, initializeAudio,
				primaryColor, secondaryColor, tertiaryColor,
				skinColor, hairFirstColor, hairSecondColor);
			// We can't use rootTransform.position as it's not already initialized
			presentationSubPawn.Transform.localPosition += offset;

			return presentationSubPawn;
		}
		
		/// <summary>
		/// This method must be called only once during the creation.
		/// </summary>
		public virtual void Initialize(PresentationUnit unit,
			PresentationPawn pawn,
			string subPawnName,
			PresentationPawnAbstractDefinition pawnDefinition,
			bool initializeAudio,
			Color primaryColor, Color secondaryColor, Color tertiaryColor,
			Color skinColor, Color hairFirstColor, Color hairSecondColor)
		{
			// PresentationSubPawn component has been filled already but some fields needs initialization.
			Transform = transform;
			
			// The order matters. ApplyDefinition sets the description that InitAmpliAnimation
			// reads, and InitAmpliAnimation sets the IsFighter flag checked below. PawnAnimator
			// must exist before the event interpreter loads its data, and registration comes last.
			ApplyDefinition(pawnDefinition);
			InitAmpliAnimation(pawnDefinition, primaryColor, secondaryColor, tertiaryColor,
				skinColor, hairFirstColor, hairSecondColor);
			PawnAnimator = new PawnAnimator();
			Cyrotor.Framework.Guid variantControllerGuid = PresentationPawnDefinitionAddOn.GetOrCreateAddOn(pawnDefinition).GetUnityAnimatorDefaultControlerGuid(AnimationManager.Instance);
			PawnAnimator.Initialize(this, variantControllerGuid, subPawnName);
			InitializeVisualModifier();
			ApplyCharacterPalette(pawnDefinition, ref primaryColor, ref secondaryColor, ref tertiaryColor, 
				ref skinColor, ref hairFirstColor, ref hairSecondColor);
			ApplyMecanimEventInterpreter();

			if (initializeAudio)
			{
				InitializeAudioScale(unit);
				InitializeAudio();
			}

			AlterationFireProjectileInfoProvider = pawn;
			AlterationImpactInfoProvider = pawn;
			
			if (IsFighter)
			{
				InitializeFighter();
			}

			RegisterIFN();
		}

		/// <summary>
		/// This method must be called only once when the pawn is destroyed.
		/// This method must be called by the current command when a pawn command is Released.
		/// </summary>
		public virtual void Release()
		{
			// Clears the entry, stops the idle audio, releases the animator and destroys the
			// object. OnUpdate calls this when a Dead transition ends.
			ReleaseAmpliAnimation();
			ReleaseAudio();
			PawnAnimator.Release();
			PawnAnimator = null;

			PresentationPawnDefinition = null;
			
			if (gameObject != null)
			{
				DestroyImmediate(gameObject);
			}
		}

		public void DisplayWithAnimation(bool show)
		{
			// Moves to Standard or Hidden without chaining.
			SetVisualStatus(show ? PresentationVisualStatus.Standard : PresentationVisualStatus.Hidden);
		}

		public void DeathDisappearance()
		{
			// After the Dead transition ends, OnUpdate releases and destroys the sub pawn.
			SetVisualStatus(PresentationVisualStatus.Dead);
			
			// Detach pawn from parent to avoid disappear on unit sinking
			Transform.parent = null;
		}
		
		#endregion
	}
}
