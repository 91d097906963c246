/*
 * Tracks the runtime state of one camera sequence action. A non-generic base exposes the Started,
 * Ended and Progress fields and the lifecycle calls. A generic subclass binds a typed action,
 * counts its Duration down each frame, posts optional start, end and skip audio events through the
 * audio service, and forwards each stage to per-action hooks. The calls run in the order
 * InitAction, StartAction, UpdateAction on each frame, then StopAction.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Interop;
using Cyrotor.Wwise.Audio;

/// <summary>
/// Helper abstract class for camera sequences (created from CameraSequenceInfo)
/// </summary>
namespace Cyrotor.Mercury.Presentation
{
    public abstract class CameraSequenceActionProgress
    {
        public static int AdditionalDataIndex = 0;

        // True if this action was started
        public bool Started;
        // True if this action ended (also meaning that it was started)
        public bool Ended;
        // Remaining time before the end, in seconds
        public float Progress;

        public abstract void InitAction(CameraSequenceAction cameraSequenceAction, int cameraSequenceInfoIndex);
        public abstract void StartAction();
        public abstract void UpdateAction();
        public abstract void StopAction();
        public abstract bool IsActionRestricted(CameraSequenceRestrictionType restrictionType);

        public abstract void OnDraw();
    }

    public abstract class CameraSequenceActionProgress<T> : CameraSequenceActionProgress where T : CameraSequenceAction
    {
        protected T action;
        protected int infoIndex;

        protected abstract void OnActionStart();
        protected abstract void OnActionUpdate();
        protected abstract void OnActionEnd();
        protected abstract void OnActionStop();

        public override void InitAction(CameraSequenceAction cameraSequenceAction, int cameraSequenceInfoIndex)
        {
            // InitAction must run before any other call, since every other method reads action; an
            // action that is not a T leaves action null.
            this.action = (cameraSequenceAction as T);
            this.infoIndex = cameraSequenceInfoIndex;
        }

        public override void StartAction()
        {
            // An inactive action is marked Ended without being Started, so Progress stays unset
            // and StopAction later returns early for it.
            if (!this.action.Active)
            {
                this.Ended = true;
                return;
            }

            this.Started = true;
            // Progress counts down from Duration in seconds; a Duration of 2 at a steady 60 frames
            // per second ends after about 120 updates.
            this.Progress = this.action.Duration;

            if (this.action.ActionStartAudioEvent.Value != null)
            {
                var audioService = Services.GetService<IAudioService>();
                audioService.Post2DEvent(this.action.ActionStartAudioEvent.Value);
            }

            this.OnActionStart();
        }

        public override void UpdateAction()
        {
            if (!this.action.Active)
            {
                return;
            }

            // Before StartAction has run, updates do nothing.
            if (this.Started)
            {
                this.Progress -= UnityEngine.Time.deltaTime;

                // Ended is not checked here, so each call made after Progress reaches zero runs
                // this branch again, including the end audio and OnActionEnd.
                if (this.Progress <= 0.0f)
                {
                    if(this.action.ActionEndAudioEvent.Value != null)
                    {
                        var audioService = Services.GetService<IAudioService>();
                        audioService.Post2DEvent(this.action.ActionEndAudioEvent.Value);
                    }

                    this.Ended = true;
                    this.OnActionEnd();
                }
                else
                {
                    this.OnActionUpdate();
                }
            }
        }

        public override void StopAction()
        {
            if (!this.action.Active)
            {
                return;
            }
            if (!this.Started)
            {
                return;
            }

            // The skip sound plays only when the action is stopped before its countdown finished.
            if (!this.Ended && this.action.ActionSkipAudioEvent.Value != null)
            {
                var audioService = Services.GetService<IAudioService>();
                audioService.Post2DEvent(this.action.ActionSkipAudioEvent.Value);
            }

            this.OnActionStop();
        }

        public override bool IsActionRestricted(CameraSequenceRestrictionType restrictionType)
        {
            // Returns true when PlayRestriction shares no flag bit with restrictionType, and false
            // when any bit overlaps.
            if ((this.action.PlayRestriction & restrictionType) == CameraSequenceRestrictionType.None)
            {
                return true;
            }

            return false;
        }

        public override void OnDraw()
        {
            // GUILayout is Unity's immediate-mode GUI, so this only works when called during an
            // OnGUI pass.
            UnityEngine.GUILayout.Label(string.Format("Camera sequence action: {0}/{1} progress: {2}/{3}", this.action.GetType(), this.action.Note, this.Progress, this.action.Duration));
        }
    }
}
