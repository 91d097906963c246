/*
 * Turns a pawn's animation events into particle effects, audio posts and alteration notifications.
 * Load wires the animator, event data, sub-pawn, particle adder, anchor and audio emitter, then
 * registers with MecanimEventManager, which calls UpdateEventInterpreter every frame. Each update
 * compares the animator controller indices and resets the stored previous states when they change.
 * It then fills a shared static list with timing infos, dispatches the starts and stops, clears
 * the list and advances the continuous free events. Free events are started and stopped from
 * outside by name hash, and continuous ones live in a growable holder array until StopFreeEvent
 * removes them.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;
using UnityEngine;
using UnityEngine.Events;
using GPUType = Cyrotor.Mercury.Fx.GPUType;

namespace Cyrotor.Mercury.Animation
{
	public class MecanimEventInterpreter : MonoBehaviour 
	{
		/// <summary>
		/// A cut-off of zero also disables it, because the check in StartSFXEvent needs a value
		/// above zero.
		/// </summary>
		[UnityEngine.SerializeField]
		public float AudioCutOffDistance = -1; // Negative values mean no cut-off.

		/// <summary>
		/// Only the first continuousFreeEventHolderCount entries are live. Their order is not kept,
		/// because removal moves the last entry into the freed slot.
		/// </summary>
		private ContinuousFreeEventHolder[] continuousFreeEventHolders;
		private int continuousFreeEventHolderCount;

		/// <summary>
		/// Static, so it is shared by every interpreter and resolved once, by the first LoadSFX
		/// that finds it null.
		/// </summary>
		private static IAudioModulesService audioModuleService;
		private static Mercury.Audio.ListenerPositioningAudioModule listenerPositioningAudioModule;

		[NonSerialized] private AudioEmitter audioEmitter;

		private FxComponentShurikenNewParticleAdder fxComponentShurikenNewParticleAdder;
		private HgFxAnchorComponent defaultAnchorComponent;

		private PawnAnimator animator;
		private PresentationSubPawn presentationSubPawn;
		/// <summary>
		/// Holds one current/next state pair per animation input from the last update. The event
		/// data compares it with the new pair to time events. Its size is set in ResetLastStates.
		/// </summary>
		private MecanimEventData.PairCurrentNextState[] previousFrameStates;
		private MecanimEventData mecanimEventData;
		private MecanimEventManager mecanimEventManager;

		[NonSerialized] private AlterationController alterationController;
		[NonSerialized] private bool loaded;

		/// <summary>
		/// Scans only the live holders.
		/// </summary>
		public bool HasContinuousFreeEventHolder(int nameHash)
		{
			for(int i = 0; i < continuousFreeEventHolderCount; i++)
			{
				if(continuousFreeEventHolders[i].NameHash == nameHash)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns silently before Load, and logs and returns for an unknown hash. For a continuous
		/// event it matches both the event's own entries and its start-event entries. It fires
		/// their VFX and SFX and adds one holder, which then emits each frame until StopFreeEvent.
		/// </summary>
		public void StartFreeEvent(int nameHash)
		{
			if(loaded == false)
				return;
	
			MecanimEventDataCollection mecanimEventDataCollection = MecanimEventDataCollection.Instance();
			int freeEventInfoIndex = mecanimEventDataCollection.IndexOfFreeEventInfo(nameHash);
			if(freeEventInfoIndex < 0)
			{
				Diagnostics.LogError($"Unable to retrieve the info for event with hash {nameHash}");
				return;
			}

			int unityFrameCount = UnityEngine.Time.frameCount;

			var freeEvents = this.mecanimEventData.FreeEvents;
			var freeEventCount = freeEvents == null ? 0 : freeEvents.Length;

			ref var freeEventInfo = ref mecanimEventDataCollection.FreeEventInfos[freeEventInfoIndex];
			bool isFreeEventContinuous = freeEventInfo.EventType == MecanimEventDataCollection.FreeEventType.ContinuousEvent;
			// When a holder for this hash already exists, a repeated start neither adds a second
			// holder nor re-emits the main event's VFX.
			bool previousEventFound = isFreeEventContinuous && this.HasContinuousFreeEventHolder(nameHash);
			int startEventNameHash = isFreeEventContinuous ? freeEventInfo.StartEventNameHash() : 0;
			float dt = UnityEngine.Time.smoothDeltaTime;

			for(int i = 0; i < freeEventCount; i++)
			{
				ref var freeEvent = ref freeEvents[i];
				if( (freeEvent.EventNameHash == nameHash || freeEvent.EventNameHash == startEventNameHash) )
				{
					// True only for entries of the continuous event itself, not its start
					// companion. For a continuous X with start S, entry S always fires its VFX and
					// adds no holder. Entry X fires its VFX only when no holder exists yet, marked
					// subEvolved, and then adds the holder.
					bool isNotMainEvent = (freeEvent.EventNameHash == nameHash) & isFreeEventContinuous;

					// The same id is given to the first emission and to the holder, so the
					// particles the holder emits later carry it too.
					uint uniqueId = this.fxComponentShurikenNewParticleAdder.GetNewParticleUniqueId();

					if( (freeEvent.MecanimEvent.TypeFlags & MecanimEvent.EventFlags.VFX) != 0)
					{
						if(isNotMainEvent == false || previousEventFound == false)
						{
							// subEvolved becomes the one-frame particle flag in StartVFXEvent.
							bool subEvolved = isNotMainEvent;
							this.StartVFXEvent(	presentationSubPawn.GetBoneTRS(freeEvent.MecanimEvent.ParentNameToLaunchVFXPosition),
												freeEvent.MecanimEvent.PositionToLaunchVFX,
												presentationSubPawn.GetBoneTRS(freeEvent.MecanimEvent.ParentNameToLaunchVFXRotation),
												freeEvent.MecanimEvent.ForwardToLaunchVFX,
												freeEvent.MecanimEvent.UpToLaunchVFX,
												ref freeEvent.MecanimEvent.VFX, 
												0,
												subEvolved,
												uniqueId);
						}
					}

					if( (freeEvent.MecanimEvent.TypeFlags & MecanimEvent.EventFlags.SFX) != 0)
					{
						this.StartSFXEvent(freeEvent.MecanimEvent);
					}

					if(previousEventFound == false && isNotMainEvent)
					{
						// The holder records the current frame so its AddParticle skips this
						// frame, which was already emitted above. Its lifetime starts at one
						// smoothed delta.
						this.AddContinuousFreeEventHolder(new ContinuousFreeEventHolder(nameHash, freeEvent.MecanimEvent, this, unityFrameCount, dt, uniqueId));
					}
				}
			}	
		}

		/// <summary>
		/// Removes every holder with this hash before looking up the event info, so the holders go
		/// even when the lookup fails. It then fires the end event's VFX and SFX.
		/// </summary>
		public void StopFreeEvent(int nameHash)
		{
			if(loaded == false)
				return;
	
			int continuousFreeEventIdx = 0;
			while(continuousFreeEventIdx < continuousFreeEventHolderCount)
			{
				if(continuousFreeEventHolders[continuousFreeEventIdx].NameHash == nameHash)
				{
					// Swap-remove. The index is not advanced, so the entry just moved in is tested
					// next.
					continuousFreeEventHolders[continuousFreeEventIdx] = continuousFreeEventHolders[continuousFreeEventHolderCount - 1];
					continuousFreeEventHolderCount--;
				}	
				else
				{
					continuousFreeEventIdx++;
				}
			}

			MecanimEventDataCollection mecanimEventDataCollection = MecanimEventDataCollection.Instance();
			int freeEventInfoIndex = mecanimEventDataCollection.IndexOfFreeEventInfo(nameHash);
			if(freeEventInfoIndex < 0)
			{
				Diagnostics.LogError("Unable to retrieve the info for event with hash {0}", nameHash);
				return;
			}

			ref var freeEventInfo = ref mecanimEventDataCollection.FreeEventInfos[freeEventInfoIndex];
			int endEventNameHash = freeEventInfo.EndEventNameHash();

			var freeEvents = this.mecanimEventData.FreeEvents;
			var freeEventCount = freeEvents == null ? 0 : freeEvents.Length;
			for(int i = 0; i < freeEventCount; i++)
			{
				ref var freeEvent = ref freeEvents[i];
				if(freeEvents[i].EventNameHash == endEventNameHash)
				{
					if( (freeEvent.MecanimEvent.TypeFlags & MecanimEvent.EventFlags.VFX) != 0)
					{
						this.StartVFXEvent(	this.presentationSubPawn.GetBoneTRS(freeEvent.MecanimEvent.ParentNameToLaunchVFXPosition),
											freeEvent.MecanimEvent.PositionToLaunchVFX,
											this.presentationSubPawn.GetBoneTRS(freeEvent.MecanimEvent.ParentNameToLaunchVFXRotation),
											freeEvent.MecanimEvent.ForwardToLaunchVFX,
											freeEvent.MecanimEvent.UpToLaunchVFX,
											ref freeEvent.MecanimEvent.VFX,
											0,
											false,
											0);
					}

					if( (freeEvent.MecanimEvent.TypeFlags & MecanimEvent.EventFlags.SFX) != 0)
					{
						this.StartSFXEvent(freeEvent.MecanimEvent);
					}
				}
			}
		}

		/// <summary>
		/// Runs at the end of UpdateEventInterpreter. Each holder emits at most once per Unity
		/// frame.
		/// </summary>
		private void UpdateFreeEvents()
		{
			float dt = UnityEngine.Time.smoothDeltaTime;
			int unityFrameCount = UnityEngine.Time.frameCount;
			for(int i = 0; i < this.continuousFreeEventHolderCount; i++)
			{
				// The method is called on the array element itself, so the changes AddParticle
				// makes to the struct's lifetime and frame persist.
				this.continuousFreeEventHolders[i].AddParticle(dt, this, this.presentationSubPawn, unityFrameCount);
			}
		}

		/// <summary>
		/// Grows to (count + 1) * 2 once count + 1 reaches the length. A null array becomes 2
		/// slots, and at count 1 it grows to 4, so one slot past the count is always free.
		/// </summary>
		private void AddContinuousFreeEventHolder(ContinuousFreeEventHolder freeEventHolder)
		{
			var freeEventResizeCount = this.continuousFreeEventHolders == null ? 0 : this.continuousFreeEventHolders.Length;
			if(this.continuousFreeEventHolderCount + 1 >= freeEventResizeCount)
			{
				Array.Resize(ref this.continuousFreeEventHolders, (continuousFreeEventHolderCount + 1) * 2);
			}
			this.continuousFreeEventHolders[this.continuousFreeEventHolderCount] = freeEventHolder;
			this.continuousFreeEventHolderCount++;
		}

		/// <summary>
		/// GetComponentInChildren also checks this GameObject itself.
		/// </summary>
		private void LoadSFX()
		{
			if(MecanimEventInterpreter.audioModuleService == null)
			{
				MecanimEventInterpreter.audioModuleService = Cyrotor.Framework.Services.GetService<IAudioModulesService>();
				MecanimEventInterpreter.listenerPositioningAudioModule = MecanimEventInterpreter.audioModuleService.GetAudioModule<Mercury.Audio.ListenerPositioningAudioModule>();
			}

			audioEmitter = this.GetComponentInChildren<AudioEmitter>();
		}

		private void UnloadSFX()
		{
			audioEmitter = null;
		}

		/// <summary>
		/// Does nothing without a valid SFX, an emitter or the listener module. The distance
		/// cut-off only gates the posted event, not the unit voice.
		/// </summary>
		private void StartSFXEvent(MecanimEvent mecanimEvent)
		{
			// No need to pick a GUID. We are automatically connected to the AudioObject controlled by the AudioEmitter.
			if (mecanimEvent.SFX.IsValid && audioEmitter != null && listenerPositioningAudioModule != null)
			{
				if (mecanimEvent.SFX.AudioEventHandle != null)
				{
					Boolean bValid = true;
					if (AudioCutOffDistance > 0)
					{
						Vector3 audioEmitterPosition = audioEmitter.Position;
						Vector3 cameraAudioListenerPosition = listenerPositioningAudioModule.LastCameraAudioListenerPosition;

						float fDeltaX = cameraAudioListenerPosition.x - audioEmitterPosition.x;
						float fDeltaY = cameraAudioListenerPosition.y - audioEmitterPosition.y;
						float fDeltaZ = cameraAudioListenerPosition.z - audioEmitterPosition.z;

						fDeltaX = (fDeltaX > 0 ? fDeltaX : -fDeltaX);
						fDeltaY = (fDeltaY > 0 ? fDeltaY : -fDeltaY);
						fDeltaZ = (fDeltaZ > 0 ? fDeltaZ : -fDeltaZ);

						// Each axis is tested separately. With a cut-off of 10 and a delta of (3,
						// -12, 1), |y| = 12 fails, so the event is skipped.
						bValid = (fDeltaX < AudioCutOffDistance && fDeltaY < AudioCutOffDistance && fDeltaZ < AudioCutOffDistance);
					}

					if (bValid)
					{
						audioEmitter.PostEvent(mecanimEvent.SFX.AudioEventHandle);
					}
				}

				if(mecanimEvent.SFX.UnitVoiceKey != UnitVoiceKey.None && this.AlterationController != null)
				{
					// Skipped if the object has no AlterationController, because the property is
					// then null.
					var render = this.AlterationController.Pawn;
					// Built from the pawn's unit voice provider and gender and from the emitter's
					// audio entity GUID.
					var unitVoiceParameters = new UnitVoiceParameters(mecanimEvent.SFX.UnitVoiceKey, render.PresentationUnit.PresentationUnitDefinition.UnitVoiceProvider, render.Definition.UnitVoiceGender, audioEmitter.AudioEntityGUID);
					audioModuleService.SendAudioEvent(Mercury.Audio.AudioEvents.UnitVoice, unitVoiceParameters);
				}
			}
		}

		/// <summary>
		/// Depth-first search. It tries root.Find(transformName) first, then recurses into each
		/// child in order and returns the first hit, or null. With a null or empty name every
		/// descendant is still visited and the result is null.
		/// </summary>
		public static Transform FindTransform(string transformName, Transform root)
		{
			Transform transform = null;

			transform = string.IsNullOrEmpty(transformName) ? null : root.Find(transformName);

			if (transform == null)
			{
				for (int i = 0; i < root.childCount; i++)
				{
					transform = FindTransform(transformName, root.GetChild(i));

					if (transform != null)
					{
						break;
					}
				}
			}

			return transform;
		}

		/// <summary>
		/// Position and orientation can come from two different bones. The local offset and axes
		/// are turned into world space through each bone's TRS before delegating.
		/// </summary>
		public void StartVFXEvent(TRS destTransformForPosition, Vector3 localPosition, TRS destTransformForRotation, Vector3 localForward, Vector3 localUp, ref MecanimEvent.VFXEntry vfxEntry, float startLifeTime, bool subEvolved, uint uniqueId)
		{
			var pos = destTransformForPosition.Transform(localPosition);
			var forward = destTransformForRotation.TransformNormal(localForward);
			var up = destTransformForRotation.TransformNormal(localUp);

			this.StartVFXEvent(pos, forward, up, ref vfxEntry, startLifeTime, subEvolved, uniqueId);
		}

		/// <summary>
		/// Returns when the component is disabled or the entry has no material instance. The
		/// material is loaded on demand, and nothing is emitted if it is still not loaded
		/// afterwards.
		/// </summary>
		public void StartVFXEvent(Vector3 pos, Vector3 forward, Vector3 up, ref MecanimEvent.VFXEntry vfxEntry, float startLifeTime, bool subEvolved, uint uniqueId = 0)
		{
			if(this.enabled == false)
			{
				return;
			}

			FxEvolverMaterial evolverMaterial = vfxEntry.EvolverMaterialInstance;
			if(evolverMaterial == null)
			{
				return;
			}

			if(!evolverMaterial.Loaded)
			{
				evolverMaterial.LoadIFN(this.fxComponentShurikenNewParticleAdder.HxFxSystem, FxEvolverMaterial.NextDoublonAvoidanceIndex());
			}

			if(evolverMaterial.Loaded)
			{
				// Passed as the duration, so LifetimeMultiplier ends up as 1.
				var delay = 1.0;
				var evolveTime = UnityEngine.Time.smoothDeltaTime;
				int localParticleFlag = subEvolved ? GPUType.ShurikenNewParticle.OneFrameParticleFlag : 0;

				if(!this.defaultAnchorComponent.Loaded)
				{
					this.defaultAnchorComponent.LoadIFN();
				}

				// Unless the flag already carries the local bit, the world values are converted
				// into the anchor's local space and the local bit is set, so the particle is
				// placed relative to the anchor.
				if(this.defaultAnchorComponent != null && (localParticleFlag & GPUType.ShurikenNewParticle.LocalParticleFlag) == 0)
				{
					var worldToLocal = this.defaultAnchorComponent.transform.worldToLocalMatrix;

					var transformedPos = worldToLocal.MultiplyPoint(pos);
					// The directions are normalized because the matrix may include scale.
					var transformedForward = worldToLocal.MultiplyVector(forward).normalized;
					var transformedUp = worldToLocal.MultiplyVector(up).normalized;

					AddParticleNow(evolverMaterial, this.defaultAnchorComponent, this.fxComponentShurikenNewParticleAdder, delay, transformedPos, transformedForward, transformedUp, evolveTime, localParticleFlag | GPUType.ShurikenNewParticle.LocalParticleFlag, startLifeTime, uniqueId);
				}
				else
				{
					AddParticleNow(evolverMaterial, this.defaultAnchorComponent, this.fxComponentShurikenNewParticleAdder, delay, pos, forward, up, evolveTime, localParticleFlag, startLifeTime, uniqueId);
				}
			}
		}

		/// <summary>
		/// Builds one CPU particle from the defaults and skips it when the material index is
		/// negative. The anchor's index and revision tie the particle to that anchor.
		/// </summary>
		private static void AddParticleNow(FxEvolverMaterial evolverMaterial,
			HgFxAnchorComponent anchorComponent,
			FxComponentShurikenNewParticleAdder adder,
			double duration, in Vector3 pos, in Vector3 forward, in Vector3 up, float evolveTime, int particleFlag, float startLifetime, uint uniqueId)
		{
			int materialIndex = evolverMaterial.MaterialIndex;
			if(materialIndex < 0)
			{
				return;
			}

			var cpuParticle = GPUType.CPUShurikenNewParticle.DefaultValue();
			cpuParticle.EvolveTime = evolveTime;
			cpuParticle.Particle.EvolverMaterialIndex = materialIndex;
			cpuParticle.EvolverIndex = evolverMaterial.EvolverIndex;
			cpuParticle.Particle.UniqueId = (uniqueId != 0 ? uniqueId : adder.GetNewParticleUniqueId());
			cpuParticle.Particle.Pos = pos;
			cpuParticle.Particle.Direction = forward;
			cpuParticle.Particle.Up = up;
			cpuParticle.Particle.Color = Color.white;
			cpuParticle.Particle.Size = Vector3.one;
			cpuParticle.Particle.Speed = 0;
			cpuParticle.Particle.LifetimeMultiplier = (float)duration;
			cpuParticle.Particle.Flag = particleFlag;
			cpuParticle.Particle.CentroidId = anchorComponent.AnchorIndex;
			cpuParticle.Particle.StartLifetime = startLifetime;
			cpuParticle.Particle.RevisionIndex = anchorComponent.RevisionIndex;
			cpuParticle.Particle.Multipurpose16Bit = 0xFFFF;
	
			adder.AddCPUParticle(ref cpuParticle);
		}

		/// <summary>
		/// Reuses an HgFxAnchorComponent on this GameObject or adds one.
		/// </summary>
		private void LoadVFX()
		{
			var fxManager = Cyrotor.Graphics.RenderContextAccess.GetInstance<IFxManager>();
			this.fxComponentShurikenNewParticleAdder = fxManager.GetFxComponent<FxComponentShurikenNewParticleAdder>();

			this.defaultAnchorComponent = GetComponent<HgFxAnchorComponent>();
			if(this.defaultAnchorComponent == null)
			{
				this.defaultAnchorComponent = this.gameObject.AddComponent<HgFxAnchorComponent>();
			}

			this.defaultAnchorComponent.LoadIFN();
		}

		/// <summary>
		/// Only drops the references. An anchor added by LoadVFX stays on the GameObject.
		/// </summary>
		private void UnloadVFX()
		{
			this.fxComponentShurikenNewParticleAdder = null;
			this.defaultAnchorComponent = null;
		}
		
		// Runtime Event interpretation

		#region fields

		public Boolean Loaded															{ get { return this.loaded; } }
		/// <summary>
		/// Checked first in every UpdateEventInterpreter call.
		/// </summary>
		public Boolean IsValid															{ get { return this.animator != null && this.mecanimEventData != null && this.fxComponentShurikenNewParticleAdder != null && this.fxComponentShurikenNewParticleAdder.Loaded == true; } }
		public MecanimEventData MecanimEventData										{ get { return this.mecanimEventData; } }
		public AlterationController AlterationController								{ get { return this.alterationController; } }
		public PresentationSubPawn PresentationSubPawn									{ get { return this.presentationSubPawn; } }

		#endregion
	 

		/// <summary>
		/// Reset to -1 here, in OnDisable and in Unload, so the next update compares the animation
		/// input against -1. A mismatch takes the branch that calls ResetLastStates, which is what
		/// allocates previousFrameStates.
		/// </summary>
		private int currentAnimatorIndex = -1;
		private int currentAnimatorOverrideIndex = -1;
		
		/// <summary>
		/// Static scratch list shared by all interpreters. It is filled and cleared within one
		/// update, so it is empty between calls.
		/// </summary>
		private static List<MecanimEventData.MecanimEventAndTimingInfo> mecanimEvents = new List<MecanimEventData.MecanimEventAndTimingInfo>();

		/// <summary>
		/// Hides Component.transform. It is set from base.transform in Load and nulled in Unload.
		/// </summary>
		[NonSerialized] private Transform transform;
		[NonSerialized] private Dictionary<string, Transform> transforms = new Dictionary<string, Transform>(); 

		public struct ContinuousFreeEventHolder
		{
			public int NameHash;
			private MecanimEvent mecanimEvent;
			private int lastEventUnityFrame;
			private uint uniqueId;
			private float lifetime;

			public ContinuousFreeEventHolder(int eventHash, MecanimEvent mecanimEvent, MecanimEventInterpreter interpreter, int unityFrame, float lifetime, uint uniqueId)
			{
				this.NameHash = eventHash;
				this.mecanimEvent = mecanimEvent;
				this.lifetime = lifetime;
				this.lastEventUnityFrame = unityFrame;
				this.uniqueId = uniqueId;
			}

			/// <summary>
			/// Overwrites the accumulated lifetime, which becomes the start lifetime of the next
			/// particles.
			/// </summary>
			public void ResetTime(float time)
			{
				this.lifetime = time;
			}

			/// <summary>
			/// Emits at most once per Unity frame, using the current lifetime, the one-frame flag
			/// and the shared id, then adds dt. A holder created at frame 100 with dt 0.016 skips
			/// frame 100, emits at frame 101 with 0.016 and moves to 0.032.
			/// </summary>
			public void AddParticle(float dt, MecanimEventInterpreter interpreter, PresentationSubPawn subPawn, int unityFrame)
			{  
				if(unityFrame != lastEventUnityFrame)
				{
					// The ref points into this holder's own copy of the event.
					interpreter.StartVFXEvent(subPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXPosition), mecanimEvent.PositionToLaunchVFX, 
						subPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXRotation), mecanimEvent.ForwardToLaunchVFX, mecanimEvent.UpToLaunchVFX, ref mecanimEvent.VFX, this.lifetime, true, this.uniqueId);

					this.lifetime += dt;
					this.lastEventUnityFrame = unityFrame;
				}
			}
		}

		/// <summary>
		/// Order matters: loaded is set before registering, so Unload unregisters only after a
		/// completed Load. Registration is what makes the manager start calling
		/// UpdateEventInterpreter.
		/// </summary>
		public void Load(MecanimEventData eventData, PawnAnimator animator, PresentationSubPawn presentationSubPawn)
		{
			this.transform = base.transform;
			this.animator = animator;
			this.mecanimEventData = eventData;
			this.presentationSubPawn = presentationSubPawn;

			this.alterationController = this.GetComponent<AlterationController>();
			if(this.alterationController != null)
			{
				this.alterationController.LoadIFN();

				var alterationCount = eventData.Alterations == null ? 0 : eventData.Alterations.Length;
				for(int i = 0; i < alterationCount; i++)
				{
					this.alterationController.AddAlteration(eventData.Alterations[i]);
				}
			}

			this.LoadVFX();
			this.LoadSFX();
			this.loaded = true;

			this.mecanimEventManager = Cyrotor.Framework.Services.GetService<MecanimEventManager>();
			this.mecanimEventManager.RegisterInterpreter(this);
		}

		/// <summary>
		/// animationIndex is fixed at 1, so only one previous-state slot is used.
		/// </summary>
		public void UpdateEventInterpreter()
		{
			if(this.IsValid == false)
			{
				return;
			}

			if(this.loaded == false)
			{
				return;
			}

			int animationIndex = 1;
			// Taken by ref from the shared sequencer container, at the animator's input index.
			ref AnimationInput animInput = ref Cyrotor.Mercury.Presentation.Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.animator.AnimationInputIndex];
			if(animInput.AnimatorControllerIndex !=  this.currentAnimatorIndex || animInput.AnimatorControllerOverrideIndex != this.currentAnimatorOverrideIndex)
			{
				this.ResetLastStates(animationIndex);
				this.currentAnimatorIndex = animInput.AnimatorControllerIndex;
				this.currentAnimatorOverrideIndex = animInput.AnimatorControllerOverrideIndex;
			} 

			for(int animationInputIndex = 0; animationInputIndex < animationIndex; animationInputIndex++)
			{
				MecanimEventData.PairCurrentNextState animatorStatePair = new MecanimEventData.PairCurrentNextState();
				this.animator.FillMecanimInfo(ref animatorStatePair);

				{
					this.mecanimEventData.GetMecanimEventsTimingInfos(ref animatorStatePair, ref this.previousFrameStates[animationInputIndex], animationInputIndex, 1.0f, this.animator, ref mecanimEvents, false);
				}

				// Updated after the events, since they need the previous state to compute times.
				this.previousFrameStates[animationInputIndex] = animatorStatePair;
			}

			int count = mecanimEvents == null ? 0 : mecanimEvents.Count;
			for(int i = 0; i < count; i++)
			{
				MecanimEventData.MecanimEventAndTimingInfo eventTimingInfo = mecanimEvents[i];
				// An event can start and stop in the same frame. The start is handled first.
				if(eventTimingInfo.StartThisFrame)
				{
					this.StartEvent(mecanimEvents[i].MecanimEvent, ref eventTimingInfo);
				}

				if(eventTimingInfo.StopThisFrame)
				{
					this.StopEvent(mecanimEvents[i].MecanimEvent);
				}
			}

			// Cleared so the next interpreter's update starts from an empty list.
			mecanimEvents.Clear();

            this.UpdateFreeEvents();
		}

		protected void OnDestroy()
		{
			this.Unload();
		}

		/// <summary>
		/// Clears the stored states and the indices so the next update resets them. Registration is
		/// kept, so updates still arrive, and only StartVFXEvent checks enabled.
		/// </summary>
		protected void OnDisable()
		{
			var animationIndex = this.previousFrameStates == null ? 0 : this.previousFrameStates.Length;
			for(int i = 0; i < animationIndex; i++)
			{
				this.previousFrameStates[i] = new MecanimEventData.PairCurrentNextState();
			}

			currentAnimatorIndex = -1;
			currentAnimatorOverrideIndex = -1;
		}

		private void Unload()
		{
			// Unregisters only after a completed Load, which is the only place registration
			// happens.
			if (mecanimEventManager != null && loaded)
			{
				mecanimEventManager.UnregisterInterpreter(this);
			}
			mecanimEventManager = null;
			presentationSubPawn = null;

			this.UnloadVFX();
			this.UnloadSFX();

			this.transforms.Clear();
			this.animator = null;

			this.transform = null;

			this.previousFrameStates = null;

			this.currentAnimatorIndex = -1;
			this.currentAnimatorOverrideIndex = -1;
			this.loaded = false;
		}


		/// <summary>
		/// Reallocates when the length differs (null for 0), and otherwise clears the pairs in
		/// place. A null array with a layer count of 1 becomes a new one-slot array.
		/// </summary>
		private void ResetLastStates(int layerCount)
		{
			var resizeCount = this.previousFrameStates == null ? 0 : this.previousFrameStates.Length;
			if(resizeCount != layerCount)
			{
				this.previousFrameStates = layerCount > 0 ? new MecanimEventData.PairCurrentNextState[layerCount] : null;
			}
			else
			{
				for(int layerIndex = 0; layerIndex < layerCount; ++layerIndex)
				{
					this.previousFrameStates[layerIndex] = new MecanimEventData.PairCurrentNextState();
				}
			}
		}

		/// <summary>
		/// Fires SFX, then VFX, then the alteration, each one gated by its own flag.
		/// </summary>
		private void StartEvent(MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
		{
			MecanimEvent.EventFlags typeFlags = mecanimEvent.TypeFlags;

			if ((typeFlags & MecanimEvent.EventFlags.SFX) != 0)
			{
				this.StartSFXEvent(mecanimEvent);
			}

			if ((typeFlags & MecanimEvent.EventFlags.VFX) != 0)
			{
				this.StartVFXEvent(	presentationSubPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXPosition), 
									mecanimEvent.PositionToLaunchVFX,
									presentationSubPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXRotation), 
									mecanimEvent.ForwardToLaunchVFX,
									mecanimEvent.UpToLaunchVFX,
									ref mecanimEvent.VFX,
									0,
									false, 0);
			}

			if ((typeFlags & MecanimEvent.EventFlags.Alteration) != 0 && this.AlterationController != null)
			{
				this.AlterationController.NotifyAlteration(MecanimEvent.ExecutionMode.InGame, this, mecanimEvent, ref mecanimEventAndTimingInfo);
			}
		}

		/// <summary>
		/// Only alterations are stopped. SFX and VFX started here are not tracked, and the
		/// alteration is stopped through the event rather than the controller.
		/// </summary>
		private void StopEvent(MecanimEvent mecanimEvent)
		{
			if ((mecanimEvent.TypeFlags & MecanimEvent.EventFlags.Alteration) != 0)
			{
				mecanimEvent.Alteration.StopEvent(MecanimEvent.ExecutionMode.InGame, this);
			}
		}
	}
}
