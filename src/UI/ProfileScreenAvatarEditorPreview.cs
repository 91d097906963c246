using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Mercury.UI.Renderers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Component displaying the avatar and handling avatar rotation from the UI.
    /// </summary>
    public class ProfileScreenAvatarEditorPreview: UIComponent, ProfileScreenAvatarEditorPanel.IAvatarPreview
    {
        //Maximum avatar rotation along its vertical axis
        [SerializeField]
        private float avatarRotationMaximumAngle = 45f;
        
        //Time to rotate the avatar from its initial position to its maximum angle when clicking one of the rotation buttons
        [SerializeField]
        private float avatarRotationDuration = 1f;

        //Epsilon for skipping the zero position when rotating from one rotation button to the other
        [SerializeField]
        private float epsilonForSkippingZeroWhenRotating = 5f;
        
        //Epsilon for disabling clicks on some rotation buttons after reaching the maximum angle
        [SerializeField]
        private float epsilonForDisablingRotationButtons = 0.1f;
        
        //Dead zone to use when detecting a drag for the first frame. This is so that avatar goes back to its initial
        //position if the mouse touches the space but doesn't appreciably move in the next frame.
        [SerializeField]
        private float avatarDragDeadZone = 5f;
        
        //Time to wait between the moment of releasing drag clicks and the beginning of the reset to intial angle.
        //Between a fourth and half a second seems like an appropriate range for this setting.
        [SerializeField]
        private float avatarRotationResetDelay = 0.5f;
        
        //Epsilon for detecting when we're close enough from avatar rotation to the maximum angle.
        //When we are, we reset the avatar to that angle. When we're not, we reset the avatar to its initial angle.
        [SerializeField]
        private float epsilonForResetToMaximumAngle = 10f;
        
        //Rotation speed of the avatar for each screen pixel from which the user drags the mouse while clicking.
        [SerializeField]
        private float avatarRotationSpeed = 0.2f;
        
        //Rendering
        [Header("Avatar")]
        [SerializeField]
        private AvatarPortraitRenderer avatarRenderer         = null;

        [SerializeField]
        private AnimationCurve avatarRotationCurve            = null;
        
        //Avatar rotation by clicking the rotation buttons
        [Header("Rotation by buttons")]
        [SerializeField]
        private UIButton rotateLeftButton                      = null;

        [SerializeField]
        private UIButton rotateRightButton                     = null;
        
        //Avatar rotation by dragging the mouse from some area
        [Header("Drag rotation")]
        [SerializeField]
        private UIDragArea avatarDragArea                      = null;

        /// <summary>
        /// Direction rotated to from the center state.
        /// </summary>
        private enum RotationDirection
        {
            Neutral,
            Left,
            Right
            
        }

        private IAvatarService avatarService                      = null;
        private AvatarDepiction avatarDepiction                   = null;
        private Transform avatarDepictionAnchor                   = null;
        private Vector3 avatarDepictionInitialForward             = Vector3.forward;
        private Vector3 avatarDepictionInitialRight               = Vector3.right;

        private float currentAngle                                = 0f;
        private UnityCoroutine currentAvatarRotationCoroutine     = null;
        private RotationDirection currentRotationDirection        = RotationDirection.Neutral;
        
        //Avatar rotation by dragging the mouse
        private float dragStartPositionX                          = 0f;
        private bool isDragging                                   = false;

        public bool IsDragging => this.isDragging;
        private bool IsBound => this.avatarDepiction != null; // True if this preview is bound to an avatar.

        
        #region UI Events
        
        public void Show(bool instant)
        {  
            this.UITransform.VisibleSelf = true;
        }

        public void Hide(bool instant)
        {   
            this.UITransform.VisibleSelf = false;
        }

        /// <summary>
        /// Get an AvatarDepiction from an avatar ID and give it to the avatar renderer.
        /// We don't want to load an avatar depiction based on a specific player or DID right now.
        /// </summary>
        /// <param name="avatarID">Avatar Id to look for.</param>
        public void Bind(ref AvatarId avatarID)
        {
            // The depiction is requested from the outgame theater, so this preview is never tied
            // to an in-game player.
            this.avatarDepiction = this.avatarService.GetOrCreateAvatarDepiction(avatarID, this.avatarService.OutgameTheaterName);
            if (this.avatarDepiction == null)
            {
                Diagnostics.LogError("Failed to get an AvatarDepiction. There is probably an issue with the Avatar asset bundle.");
                return;
            }
            
            //New avatar, store a reference to the relevant transform and the position & direction to the body anchor before rotating the avatar.
            if (this.avatarDepictionAnchor == null)
            {
                this.avatarDepictionAnchor = this.avatarDepiction.BodyAnchorTransform;
                this.avatarDepictionInitialForward = this.avatarDepictionAnchor.forward;
                this.avatarDepictionInitialRight = this.avatarDepictionAnchor.right;
                this.currentAngle = 0f;
            }
            
            this.avatarRenderer.Bind(avatarDepiction);
        }

        public void Unbind()
        {
            this.isDragging = false;
            
            this.avatarRenderer.Unbind();
            this.avatarDepiction = null;
            
            //Rotate the avatar back to its initial position
            this.StopCurrentRotationCoroutineIfNecessary();
            // Unbind itself may set no angle when currentAngle is already 0, because
            // DoRotationTowards returns at once and the anchor is then cleared on the same frame.
            this.currentAvatarRotationCoroutine = UnityCoroutine.StartCoroutine(this, this.DoResetAvatarRotationOnUnbind);
        }
        
        #endregion
        
        #region Internal logic
        
        internal IEnumerator DoPostLoad()
        {
            // Handlers are attached only after the avatar service is available, so Bind and the
            // events never run with a null service once loading is done.
            yield return Services.DoWaitForBindService<IAvatarService>(service => this.avatarService = service);
            
            this.avatarDragArea.DragStart += this.AvatarDragArea_DragStart;
            this.avatarDragArea.DragMove += this.AvatarDragArea_DragMove;
            this.avatarDragArea.DragComplete += this.AvatarDragArea_DragComplete;
            
            this.rotateLeftButton.LeftClick += this.RotateLeftButton_LeftClick;
            this.rotateRightButton.LeftClick += this.RotateRightButton_LeftClick;
            
            this.UITransform.VisibleSelf = false;
        }

        internal void PreUnload()
        {
            // Handlers are detached in the reverse of the order they were attached in DoPostLoad.
            this.rotateLeftButton.LeftClick -= this.RotateLeftButton_LeftClick;
            this.rotateRightButton.LeftClick -= this.RotateRightButton_LeftClick;

            this.avatarDragArea.DragComplete -= this.AvatarDragArea_DragComplete;
            this.avatarDragArea.DragMove -= this.AvatarDragArea_DragMove;
            this.avatarDragArea.DragStart -= this.AvatarDragArea_DragStart;
            
            this.avatarService = null;
        }
        
        #endregion


        #region Avatar rotation coroutine

        /// <summary>
        /// Routine for smoothly rotating the avatar between its current position and a target rotation angle.
        /// The animation curve for the Y evaluates to a value between 0 and 1 for X between 0f and 1f. The final
        /// avatar angle is calculated by doing a Lerp with the evaluated value and the respective starting & target angles.
        /// </summary>
        private IEnumerator DoRotationTowards(float targetAngle)
        {
            //Start by clamping the target angle in case it exceeds the maximum
            targetAngle = Mathf.Clamp(targetAngle, -this.avatarRotationMaximumAngle, this.avatarRotationMaximumAngle);
            
            //No rotation: skip
            if (this.currentAngle == targetAngle)
            {
                yield break;
            }
            
            //Save information to proceed with the lerp
			float startingAngle = this.currentAngle;
            // Direction is derived from the angle delta, so a click that aims back toward zero is
            // still recorded as Left or Right; the button handlers read it to tell a repeated
            // click from a reversal.
            this.currentRotationDirection = startingAngle > targetAngle ? RotationDirection.Left : RotationDirection.Right;

			// A zero duration gives an infinite rate, so the first frame pushes rawRatio past 1
			// and the move completes in one step.
			float rate     = 1f / this.avatarRotationDuration;
			// rawRatio can overshoot 1 on the last frame; the curve is expected to settle at 1
			// there so the final angle lands on the target.
			float rawRatio = 0f; // Time ratio for the Lerp. Constant value between 0f and 1f.
            float lerpRatio = 0f; // Ratio updated by the Lerp. Value between 0f and 1f..

			// The loop runs at least one frame even with a very short duration, because the
			// equal-angle case already returned above.
			while (rawRatio < 1f)
			{
                //Increment the ratio and evaluate its new value inside the animation curve
                rawRatio += Time.deltaTime * rate;
                lerpRatio = this.avatarRotationCurve.Evaluate(rawRatio);

                //Now we can calculate the angle with the ratio and look at the new forward
                //position from the current angle
                float angle = Mathf.LerpAngle(startingAngle, targetAngle, lerpRatio);
                this.SetCurrentAvatarAngle(angle);
                yield return null;
            }
            
            //No more rotation direction after reaching the destination angle
            this.currentRotationDirection = RotationDirection.Neutral;

		}
        
        /// <summary>
        /// Reset the avatar rotation to either its maximum or its original angle.
        /// This is called after long mouse drags.
        /// </summary>
        private IEnumerator DoResetAvatarRotation()
        {
            float targetAngle = 0f;
            
            //Check if we're close enough from the maximum angle and face either side: if we are, go there.
            //Otherwise it'll go back to the initial position.
            if (this.currentAngle < -this.avatarRotationMaximumAngle + this.epsilonForResetToMaximumAngle)
            {
                targetAngle = -this.avatarRotationMaximumAngle;
            }
            else if (this.currentAngle > this.avatarRotationMaximumAngle - this.epsilonForResetToMaximumAngle)
            {
                targetAngle = this.avatarRotationMaximumAngle;
            }

            //No rotation after the delay: cancel.
            //OR If the delay is below zero, avatar should not reset after long mouse drags on the avatar.
            if (this.currentAngle == targetAngle || this.avatarRotationResetDelay < 0)
            {
                yield break;
            }
            
            yield return Coroutine.DoWaitForSeconds(this.avatarRotationResetDelay);
            yield return this.DoRotationTowards(targetAngle);
        }
        
        /// <summary>
        /// Reset the avatar's position if it hadn't been reset after drag motions when we unbind the avatar.
        /// </summary>
        private IEnumerator DoResetAvatarRotationOnUnbind()
        {
            // Rotating back needs the anchor, which is why it is cleared only after this finishes
            // rather than in Unbind.
            yield return this.DoRotationTowards(0f);

            //The preview has been rebound to another avatar: don't unset the avatar depiction anchor (don't do anything.)
            if (this.IsBound)
            {
                yield break;
            }
            
            //When we have finished resetting the avatar rotation, unset the local avatar depiction anchor.
            this.avatarDepictionAnchor = null;
        }

        /// <summary>
        /// Change the avatar angle from it's previous one to targetAngle. Clamp is applied beforehand to avoid
        /// having to repeat this operation within DoRotationTowards whenever the final calculated angle is exceeds
        /// the maximum allowed angle.
        /// </summary>
        /// <param name="targetAngle">Target angle to change the rotation.</param>
        private void SetCurrentAvatarAngle(float targetAngle)
        {
            // Clamping here also bounds drag input, which adds deltas without any limit of its
            // own.
            targetAngle = Mathf.Clamp(targetAngle, -this.avatarRotationMaximumAngle, this.avatarRotationMaximumAngle);
            //Apply the rotation with LookAt
            Vector3 forward = this.avatarDepictionAnchor.position;
            float targetAngleInRad = targetAngle * Mathf.Deg2Rad;
            // Offset from the anchor position along the starting axes: 0 gives initialForward, +45
            // gives cos45*forward - sin45*right, so positive angles turn the avatar toward its
            // initial left and negative toward its initial right.
            forward += this.avatarDepictionInitialForward * Mathf.Cos(targetAngleInRad);
            forward -= this.avatarDepictionInitialRight * Mathf.Sin(targetAngleInRad);
            this.avatarDepictionAnchor.LookAt(forward, Vector3.up);

            //Save the angle value, then enable or disable the rotation buttons depending on the rotation value reached.
            this.currentAngle = targetAngle;

            // Each button greys out only once the angle is within the disabling epsilon of its own
            // limit, so either button stays clickable everywhere else.
            this.rotateLeftButton.UITransform.InteractiveSelf = this.currentAngle > -this.avatarRotationMaximumAngle + this.epsilonForDisablingRotationButtons;
            this.rotateRightButton.UITransform.InteractiveSelf = this.currentAngle < this.avatarRotationMaximumAngle - this.epsilonForDisablingRotationButtons;
        }

        private void StopCurrentRotationCoroutineIfNecessary()
        {
            //Stop the current rotation before changing it.
            //This is done so that switching rotation direction doesn't cause erratic or undesired behaviour.
            if (this.currentAvatarRotationCoroutine != null && !this.currentAvatarRotationCoroutine.IsFinished && this.currentAvatarRotationCoroutine.Coroutine != null)
            {
                base.StopCoroutine(this.currentAvatarRotationCoroutine.Coroutine);
            }
            
            //Reset the direction so that we don't "restart" inside the DoRotationTowards with erratic results.
            this.currentRotationDirection = RotationDirection.Neutral;
            this.currentAvatarRotationCoroutine = null;
        }

        #endregion

        #region Drag

        private void AvatarDragArea_DragStart(IUIDragArea dragArea, Vector2 mousePos)
        {
            //Drag only if we have something bound
            if (!this.IsBound)
            {
                return;
            }
            
            // Drag events are honoured only between a bound DragStart and its DragComplete; Unbind
            // clears this flag so a drag in progress stops affecting the avatar.
            this.isDragging = true;
            //Cancel the auto-return if the user have started to drag again
            this.StopCurrentRotationCoroutineIfNecessary();
            
            //Calculate the initial distance just within the comparison inside AvatarDragArea_DragMove
            this.dragStartPositionX = mousePos.x;
        }

        private void AvatarDragArea_DragMove(IUIDragArea dragArea, Vector2 mousePos, Vector2 distanceSinceLastFrame)
        {
            if (!this.isDragging)
            {
                return;
            }
            
            //The user hasn't reached the dead zone to begin the drag: result is zero
            if(Mathf.Abs((mousePos.x - this.dragStartPositionX)) < this.avatarDragDeadZone || distanceSinceLastFrame.x == 0)
            {
                return;
            }
            
            //Drag the avatar
            float angle = this.avatarRotationSpeed * distanceSinceLastFrame.x;
            this.SetCurrentAvatarAngle(this.currentAngle + angle);
            
        }

        private void AvatarDragArea_DragComplete(IUIDragArea dragArea, Vector2 mousePos)
        {
            if (!this.isDragging)
            {
                return;
            }
            
            //Stop the drag and return sideways to the extremes' angles
            this.isDragging = false;
            this.dragStartPositionX = 0;
            
            // DragComplete does not stop a routine first; any running routine was already stopped
            // at DragStart.
            this.currentAvatarRotationCoroutine = UnityCoroutine.StartCoroutine(this, this.DoResetAvatarRotation);
        }
        
        #endregion
        
        #region Rotation
        
        private void RotateLeftButton_LeftClick(IUIButton source)
        {
            //We'll decide to go rotate the avatar to the left if its current rotation is to the right and hasn't surpassed the epsilon
            //to start skipping the zero position OR the user has clicked the left button twice in a row.
            float targetAngle = 0f;
            // Going left jumps straight to the left limit unless the avatar sits more than the
            // skip epsilon to the right; with 5 and 45, from 30 a click only returns to 0, from 3
            // it goes to -45. A second left click while still moving left always goes to -45.
            if (this.currentAngle <= this.epsilonForSkippingZeroWhenRotating || this.currentRotationDirection == RotationDirection.Left)
            {
                targetAngle = -this.avatarRotationMaximumAngle;
            }
            this.StopCurrentRotationCoroutineIfNecessary();
            this.currentAvatarRotationCoroutine = UnityCoroutine.StartCoroutine(this, this.DoRotationTowards, targetAngle);
        }
        
        private void RotateRightButton_LeftClick(IUIButton source)
        {
            //Do the same thing we're doing with RotateLeftButton, but the other way around
            float targetAngle = 0f;
            // Mirror of the left button: from -30 a right click stops at 0, from -3 it goes to
            // +45, and a repeated right click during a rightward move goes to +45.
            if (this.currentAngle >= -this.epsilonForSkippingZeroWhenRotating || this.currentRotationDirection == RotationDirection.Right)
            {
                targetAngle = this.avatarRotationMaximumAngle;
            }
            
            this.StopCurrentRotationCoroutineIfNecessary();
            this.currentAvatarRotationCoroutine = UnityCoroutine.StartCoroutine(this, this.DoRotationTowards, targetAngle);
        }
        #endregion

    }
}
