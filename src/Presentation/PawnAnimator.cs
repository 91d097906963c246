/*
 * Drives one pawn's animation through a slot, called an animation input, in the shared
 * AnimationSequencer of PresentationAnimationController, and exposes an Animator-like API: state
 * queries, parameters, Play, CrossFade and Update. Initialize allocates the slot, binds an
 * animator controller and loads mecanim event data and cached projectile times. Release frees the
 * slot. Every other member looks up the sequencer's containers by AnimationInputIndex, going from
 * the input to its controller to the controller's state table. So Initialize must run first, and
 * only Speed tolerates the −1 index left after Release.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using System;
using System.Collections.Generic;
using UnityEngine;
using MecanimEventData = Cyrotor.Mercury.Animation.MecanimEventData;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnAnimator
    {
        /// <summary>
        /// Gives the time spent in the current state in seconds, with completed loops counted. For
        /// example, 2 loops of a 1.5 s state plus 0.3 s gives 3.3.
        /// </summary>
        public float GetCurrentStateOverallOffset()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            return animator.CurrentStateLoopCount * animator.CurrentStateDuration + animator.CurrentStateTime;
        }

        /// <summary>
        /// The whole part is the loop count and the fraction is the progress through the current
        /// loop, so the example above gives 2 + 0.3 / 1.5 = 2.2. A zero-length state returns 0
        /// instead of dividing by zero.
        /// </summary>
        public float GetCurrentStateNormalizeTime()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            if (animator.CurrentStateDuration == 0f)
            {
                return 0f;
            }

            return animator.CurrentStateLoopCount + animator.CurrentStateTime / animator.CurrentStateDuration;
        }

        /// <summary>
        /// Reads the tag hash from the current controller's state table at the input's current
        /// state index.
        /// </summary>
        public int GetCurrentStateTagHash()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            return Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animator.AnimatorControllerIndex].AllStates[animator.CurrentStateIndex].TagHash;
        }

        /// <summary>
        /// Same lookup as GetCurrentStateTagHash, returning the tag string.
        /// </summary>
        public string GetCurrentStateTag()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            return Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animator.AnimatorControllerIndex].AllStates[animator.CurrentStateIndex].Tag;
        }

        /// <summary>
        /// Returns the raw duration with no guard, so a zero-length state returns 0.
        /// </summary>
        public float GetCurrentStateDuration()
        {
            return Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex].CurrentStateDuration;
        }

        /// <summary>
        /// Returns the state's local name hash, not the GlobalStateNameHash used by
        /// FillMecanimInfo.
        /// </summary>
        public int GetCurrentStateNameHash()
        {
            ref AnimationInput animationInput = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
            return animatorController.AllStates[animationInput.CurrentStateIndex].StateNameHash;
        }

        public string GetCurrentStateName()
        {
            ref AnimationInput animationInput = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
            return animatorController.AllStates[animationInput.CurrentStateIndex].StateName;
        }

        /// <summary>
        /// A negative destination index means no transition is in progress. Every GetNext method
        /// checks this first.
        /// </summary>
        public bool HasNextState()
        {
            return Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex].DestinationStateIndex >= 0;
        }

        /// <summary>
        /// Uses the same loops-plus-fraction form as the current state. It returns 0 both when
        /// there is no transition and when the destination has zero length.
        /// </summary>
        public float GetNextStateNormalizeTime()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            if (animator.DestinationStateIndex < 0)
            {
                return 0f;
            }

            if (animator.DestinationStateDuration == 0f)
            {
                return 0f;
            }

            return animator.DestinationStateLoopCount + animator.DestinationStateTime / animator.DestinationStateDuration;
        }

        /// <summary>
        /// Despite its name, this returns the destination's tag hash, or 0 when there is no
        /// transition.
        /// </summary>
        public int GetNextStateTag()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            if (animator.DestinationStateIndex < 0)
            {
                return 0;
            }

            return Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animator.AnimatorControllerIndex].AllStates[animator.DestinationStateIndex].TagHash;
        }

        public float GetNextStateDuration()
        {
            ref AnimationInput animator = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            if (animator.DestinationStateIndex < 0)
            {
                return 0f;
            }

            return animator.DestinationStateDuration;
        }

        /// <summary>
        /// Returns the empty string when there is no transition, so ToString always has text for
        /// the arrow's target.
        /// </summary>
        public string GetNextStateName()
        {
            ref AnimationInput animationInput = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            if (animationInput.DestinationStateIndex < 0)
            {
                return string.Empty;
            }
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
            return animatorController.AllStates[animationInput.DestinationStateIndex].StateName;
        }

        /// <summary>
        /// Returns 0 when there is no transition.
        /// </summary>
        public int GetNextStateNameHash()
        {
            ref AnimationInput animationInput = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            if (animationInput.DestinationStateIndex < 0)
            {
                return 0;
            }
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
            return animatorController.AllStates[animationInput.DestinationStateIndex].StateNameHash;
        }

        /// <summary>
        /// Fills Unity-style current and next state info for mecanim event processing. Hashes come
        /// from GlobalStateNameHash and normalized time reuses the getters above. Without a
        /// transition, Next is zeroed explicitly so stale values from an earlier call do not
        /// remain.
        /// </summary>
        public void FillMecanimInfo(ref MecanimEventData.PairCurrentNextState mecanimInfo)
        {
            ref AnimationInput animationInput = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
            ref AnimatorState currentState = ref animatorController.AllStates[animationInput.CurrentStateIndex];

            mecanimInfo.Current.normalizedTime = this.GetCurrentStateNormalizeTime();
            mecanimInfo.Current.fullPathHash = currentState.GlobalStateNameHash;
            mecanimInfo.Current.loop = currentState.MotionIsLooping;

            if (animationInput.DestinationStateIndex >= 0)
            {
                ref AnimatorState destinationState = ref animatorController.AllStates[animationInput.DestinationStateIndex];

                mecanimInfo.Next.normalizedTime = this.GetNextStateNormalizeTime();
                mecanimInfo.Next.fullPathHash = destinationState.GlobalStateNameHash;
                mecanimInfo.Next.loop = destinationState.MotionIsLooping;
            } else
            {
                mecanimInfo.Next.normalizedTime = 0f;
                mecanimInfo.Next.fullPathHash = 0;
                mecanimInfo.Next.loop = false;
            }
        }

        /// <summary>
        /// Searches the controller's states linearly by name hash. When an override controller is
        /// set, its StateAverageDuration is read at the same index, so the two arrays must line up
        /// state for state. Otherwise the state's own motion average is used. It returns 0 when no
        /// state matches.
        /// </summary>
        public float GetStateDuration(int stateNameHash)
        {
            ref AnimationInput animationInput = ref Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex];
            ref AnimatorController animatorController = ref Presentation.PresentationAnimationController.AnimationSequencer.AllControllers[animationInput.AnimatorControllerIndex];
            for (int i = 0; i < animatorController.AllStates.Length; i++)
            {
                if (animatorController.AllStates[i].StateNameHash == stateNameHash)
                {
                    if (animationInput.AnimatorControllerOverrideIndex >= 0)
                    {
                        return Presentation.PresentationAnimationController.AnimationSequencer.AllOverrideController[animationInput.AnimatorControllerOverrideIndex].StateAverageDuration[i];
                    }

                    return animatorController.AllStates[i].MotionAverageDuration;
                }
            }
            return 0f;
        }

        public float Speed
        {
            // A negative index returns 0, and the setter ignores writes, so the property is inert
            // before Initialize and after Release.
            get
            {
                if (this.AnimationInputIndex < 0)
                {
                    return 0f;
                }

                return Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex].Speed;
            }
            set
            {
                if (this.AnimationInputIndex < 0)
                {
                    return;
                }

                Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex].Speed = value;
            }
        }

        /// <summary>
        /// −1 marks that no sequencer slot is held.
        /// </summary>
        public int AnimationInputIndex = -1;
        public string Name;
        public MecanimEventData MecanimEventData;

        /// <summary>
        /// The slot is allocated and named before anything else because every later call indexes
        /// it.
        /// </summary>
        public void Initialize(PresentationSubPawn subPawn, Framework.Guid legacyAnimatorGuid, string name)
        {
            this.Name = name;

            this.AnimationInputIndex = Presentation.PresentationAnimationController.AnimationSequencer.AllocateAnimationInput();
            Presentation.PresentationAnimationController.AnimationSequencer.AnimationInputs.Container[this.AnimationInputIndex].InputName = this.Name;

            // A non-null override guid on the pawn definition replaces the legacy guid. The chosen
            // guid then drives SetAnimator, the event data lookup and the projectile cache key.
            Framework.Guid animatorGuid = subPawn.PresentationPawnDefinition.AnimatorOverrideController.Guid;
            if (!animatorGuid.IsNull)
            {
                legacyAnimatorGuid = animatorGuid;
            }

            Presentation.PresentationAnimationController.AnimationSequencer.SetAnimator(this.AnimationInputIndex, legacyAnimatorGuid);

            var mecanimEventDataCollection = MecanimEventDataCollection.Instance();
            // The event collection is loaded on first use only.
            if(!mecanimEventDataCollection.Loaded)
            {
                mecanimEventDataCollection.LoadIFN(true);
            }

            this.MecanimEventData = mecanimEventDataCollection.FindMecanimEventData(legacyAnimatorGuid);
            // Cleared first so that pawns skipped below fall back to 0 in GetProjectileTime.
            this.projectileTimes = null;
            // Retrieve Projectile Time of AnimatorController and Cache it in Global Dictionary
            if (!(subPawn.PresentationPawnDefinition is PresentationSecondaryPawnDefinition) //Not needed for Secondary Pawns
                && subPawn.PresentationPawnDefinition.HasRangeWeapon)
            {
                // Projectile times are computed only for primary pawns that have a range weapon
                // and whose unit definition is not an AirUnitDefinition.
                var unitDef = subPawn.PresentationPawnDefinition.PresentationUnitDefinition.GetDatatableElement<PresentationUnitDefinition>();
                if (!(unitDef.UnitDefinitionReference.GetDatatableElement<UnitDefinition, ConstructibleDefinition>() is AirUnitDefinition))
                {
                    // Computed once per animator guid and kept in a static dictionary, so every
                    // later pawn with the same animator shares the same array.
                    if (!PresentationChoreographyController.ProjectileTimesByAnimatorController.ContainsKey(legacyAnimatorGuid))
                    {
                        // True when the ProjectileLoopFixPosition capability is absent. A non-zero
                        // facing angle offset on the unit sets the second flag.
                        bool fixProjectilePosition = (subPawn.AnimationCapabilities & PawnAnimationCapability.ProjectileLoopFixPosition) == PawnAnimationCapability.None;
                        bool offsetFacingAngle = unitDef.FacingAngleOffset != 0;
                        this.projectileTimes = PresentationChoreographyController.ExtractProjectileTimes(this.MecanimEventData, fixProjectilePosition, offsetFacingAngle);
                        PresentationChoreographyController.ProjectileTimesByAnimatorController.Add(legacyAnimatorGuid, this.projectileTimes);
                    }
                    else
                    {
                        this.projectileTimes = PresentationChoreographyController.ProjectileTimesByAnimatorController[legacyAnimatorGuid];
                    }
                }
            }
        }

        public void Release()
        {
            // The null-conditional skips freeing when no animation controller remains. The index
            // is still reset to −1.
            Presentation.PresentationAnimationController?.AnimationSequencer.FreeAnimationInput(this.AnimationInputIndex);
            this.AnimationInputIndex = -1;
        }

        public override string ToString()
        {
            // Reads state names through the slot, so it needs a valid index.
            return "[" + this.Name + "] - '" + this.GetCurrentStateName() + "' -> '" + this.GetNextStateName();
        }
        
        public void FillOutputFrom(ref OutputMotion[] outputMotions, ref byte outputMotionCount)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.FillOutputFrom(this.AnimationInputIndex, ref outputMotions, ref outputMotionCount);
        }

        /// <summary>
        /// Parameters are stored as floats, and a bool reads as true when the value is above zero.
        /// The string overloads hash the name on every call.
        /// </summary>
        public bool GetBool(string parameterName)
        {
            int argumentHash = Animator.StringToHash(parameterName);
            return Presentation.PresentationAnimationController.AnimationSequencer.GetParameterValue(this.AnimationInputIndex, argumentHash) > 0f;
        }

        public bool GetBool(int parameterHash)
        {
            return Presentation.PresentationAnimationController.AnimationSequencer.GetParameterValue(this.AnimationInputIndex, parameterHash) > 0f;
        }

        public void SetBool(int parameterHash, bool value)
        {
            // Bools are written as 1 or 0, matching the greater-than-zero test in GetBool.
            Presentation.PresentationAnimationController.AnimationSequencer.SetParameterValue(this.AnimationInputIndex, parameterHash, value ? 1f : 0f);
        }

        public float GetFloat(string parameterName)
        {
            int argumentHash = Animator.StringToHash(parameterName);
            return Presentation.PresentationAnimationController.AnimationSequencer.GetParameterValue(this.AnimationInputIndex, argumentHash);
        }

        public float GetFloat(int parameterHash)
        {
            return Presentation.PresentationAnimationController.AnimationSequencer.GetParameterValue(this.AnimationInputIndex, parameterHash);
        }

        public void SetFloat(int parameterHash, float value)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.SetParameterValue(this.AnimationInputIndex, parameterHash, value);
        }

        public int GetInteger(string parameterName)
        {
            int argumentHash = Animator.StringToHash(parameterName);
            // Casting to int truncates toward zero, so a stored 2.7 reads as 2.
            return (int)Presentation.PresentationAnimationController.AnimationSequencer.GetParameterValue(this.AnimationInputIndex, argumentHash);
        }

        public int GetInteger(int parameterHash)
        {
            return (int)Presentation.PresentationAnimationController.AnimationSequencer.GetParameterValue(this.AnimationInputIndex, parameterHash);
        }

        public void SetInteger(int parameterHash, int value)
        {
            // The int is widened to float for storage.
            Presentation.PresentationAnimationController.AnimationSequencer.SetParameterValue(this.AnimationInputIndex, parameterHash, value);
        }

        /// <summary>
        /// Triggers use the same float slots as bools, with 1 for set and 0 for reset.
        /// </summary>
        public void SetTrigger(int parameterHash)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.SetParameterValue(this.AnimationInputIndex, parameterHash, 1f);
        }

        public void ResetTrigger(int parameterHash)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.SetParameterValue(this.AnimationInputIndex, parameterHash, 0f);
        }

        public void Play(int stateFullPathHash, int layer, float normalizedTime)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.Play(this.AnimationInputIndex, stateFullPathHash, layer, normalizedTime);
        }

        /// <summary>
        /// Starts the state from normalized time 0.
        /// </summary>
        public void Play(int stateFullPathHash, int layer)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.Play(this.AnimationInputIndex, stateFullPathHash, layer, 0f);
        }

        /// <summary>
        /// Advances only this pawn's input by deltaTime in the shared sequencer.
        /// </summary>
        public void Update(float deltaTime)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.SimulateOneFrameFor(this.AnimationInputIndex, deltaTime);
        }

        /// <summary>
        /// The name is hashed here. The transition length is normalized to the state's duration,
        /// unlike CrossFadeInFixedTime, which takes seconds.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
        {
            int stateNameHash = Animator.StringToHash(stateName);
            Presentation.PresentationAnimationController.AnimationSequencer.CrossFade(this.AnimationInputIndex, stateNameHash, normalizedTransitionDuration, layer);
        }

        public void CrossFadeInFixedTime(int stateHash, float fixedTransitionDuration, int layer, float offsetInSecond)
        {
            Presentation.PresentationAnimationController.AnimationSequencer.CrossFadeInFixedTime(this.AnimationInputIndex, stateHash, fixedTransitionDuration, layer, offsetInSecond);
        }

        /// <summary>
        /// Either the shared cached array for this animator or null when the pawn was skipped in
        /// Initialize.
        /// </summary>
        private float[] projectileTimes;

        /// <summary>
        /// Indexed by attack state and not bounds-checked, so the index must fit the cached array.
        /// It returns 0 when nothing is cached.
        /// </summary>
        public float GetProjectileTime(int attackStateIndex)
        {
            if (this.projectileTimes == null)
                return 0f;

            return this.projectileTimes[attackStateIndex];
        }
    }
}
