/*
 * Reads Unity keyboard, mouse and named input axes through a configurable KeyBindingProfile and
 * passes the results to the base camera mover through its overridden input hooks.
 * LateUpdateBinding records the mouse grab button, cycles damping and curve profiles on their
 * shortcut keys, and locks the camera while a popup window is visible. Movement combines fixed key
 * pairs with optional named axes into one Vector4. Axis or button names that Unity does not know
 * are reported once and read as neutral values.
 */
using Cyrotor.Framework.Overlay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class MercuryCameraMover : AbstractMercuryCameraMover
{
    /// <summary>
    /// Each action has two key slots, and either one triggers it; the string fields name Unity
    /// input axes or buttons, and an empty string disables that input.
    /// </summary>
    [System.Serializable]
    public struct KeyBindingProfile
    {
        public KeyCode Forward0;
        public KeyCode Forward1;
        public KeyCode Backward0;
        public KeyCode Backward1;
        public KeyCode Left0;
        public KeyCode Left1;
        public KeyCode Right0;
        public KeyCode Right1;
        public KeyCode Up0;
        public KeyCode Up1;
        public KeyCode Down0;
        public KeyCode Down1;
        public KeyCode RotateLeft0;
        public KeyCode RotateLeft1;
        public KeyCode RotateRight0;
        public KeyCode RotateRight1;
        public KeyCode Grab0;
        public KeyCode Grab1;
        /// <summary>
        /// Passed to Input.GetMouseButton, where the default of 2 selects the middle mouse button.
        /// </summary>
        public int MouseGrabButtonIndex;

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the old field name load into Focus.
        /// </summary>
        [FormerlySerializedAs("FocusToPointedHex")]
        public KeyCode Focus;
        public KeyCode NextDampingProfile;
        public KeyCode NextCurveProfile;
        public KeyCode ResetRotation;
        public string ResetRotationButton;
        public string ScrollAxis;
        public string FrontBackAxis;
        public string UpDownAxis;
        public string LeftRightAxis;
        public string RotateAxis;
        [Tooltip("How to convert a Unity Scroll wheel event to one event")]
        public float UnityScrollWheelToOneScrollEvent;

        /// <summary>
        /// Builds the profile assigned to KeyBinding at construction; PageUp and PageDown are bound
        /// both to Up1/Down1 and to RotateLeft0/RotateRight0, so pressing one moves and rotates at
        /// once.
        /// </summary>
        public static KeyBindingProfile CreateDefault()
        {
            var profile = new KeyBindingProfile();

            profile.Forward0 = KeyCode.Z;
            profile.Forward1 = KeyCode.UpArrow;
            profile.Backward0 = KeyCode.S;
            profile.Backward1 = KeyCode.DownArrow;
            profile.Left0 = KeyCode.Q;
            profile.Left1 = KeyCode.LeftArrow;
            profile.Right0 = KeyCode.D;
            profile.Right1 = KeyCode.RightArrow;
            profile.Up0 = KeyCode.E;
            profile.Up1 = KeyCode.PageUp;
            profile.Down0 = KeyCode.A;
            profile.Down1 = KeyCode.PageDown;
            profile.Grab0 = KeyCode.Space;
            profile.Grab1 = KeyCode.None;
            profile.MouseGrabButtonIndex = 2;
            profile.ResetRotation = KeyCode.None;
            profile.ResetRotationButton = string.Empty;
            profile.RotateLeft0 = KeyCode.PageUp;
            profile.RotateLeft1 = KeyCode.None;
            profile.RotateRight0 = KeyCode.PageDown;
            profile.RotateRight1 = KeyCode.None;
            // With a scroll axis reading of 0.1, GetMouseScrollValue returns 0.1 * 10 = 1 scroll
            // event.
            profile.UnityScrollWheelToOneScrollEvent = 10f;
            profile.ScrollAxis = "Mouse ScrollWheel";
            // Empty axis names make GetUnityAxisSafely return 0 without querying Unity, so by
            // default only keys drive movement.
            profile.FrontBackAxis = string.Empty;
            profile.UpDownAxis = string.Empty;
            profile.LeftRightAxis = string.Empty;
            profile.RotateAxis = string.Empty;

            //  Shortcuts to switch profile.
            profile.NextDampingProfile = KeyCode.None;
            profile.NextCurveProfile = KeyCode.None;

            profile.Focus = KeyCode.F;

            return profile;
        }
    }
    public KeyBindingProfile KeyBinding = KeyBindingProfile.CreateDefault();
    public CameraTrack TrackToPlay;
    /// <summary>
    /// Written by LateUpdateBinding and read by GetActionMouseGrabbing, so a mouse grab registers
    /// only after an earlier LateUpdateBinding has seen the button held.
    /// </summary>
    private bool lastFrameMouseGrabbing = false;

    /// <summary>
    /// Names of axes or buttons already logged as missing. The set is created on the first failure
    /// and shared by both Safely helpers, so each name is logged at most once, whichever helper
    /// hits it.
    /// </summary>
    private HashSet<string> reportedBindingError;

    Cyrotor.Framework.Overlay.PopupWindowManager popupWindowManager;

    protected override void Load()
    {
        base.Load();

        // Looked up once after the base load; if no manager exists, LateUpdateBinding keeps Locked
        // false.
        this.popupWindowManager = GameObject.FindObjectOfType<PopupWindowManager>();
    }

    protected override Vector3 GetMousePosition()
    {
        return Input.mousePosition;
    }

    protected override void LateUpdateBinding()
    {
        lastFrameMouseGrabbing = Input.GetMouseButton(this.KeyBinding.MouseGrabButtonIndex);
        if (Input.GetKeyDown(KeyBinding.NextDampingProfile))
        {
            // Wraps around: with three damping profiles, index 2 advances to (2 + 1) % 3 = 0.
            DampingProfileIndex = (DampingProfileIndex + 1) % DampingProfiles.Length;
            string messageText = string.Format("[{0}] Switching to DampingProfile [{1}] \n", this.name, DampingProfiles[DampingProfileIndex].Name);
            if (ShowChangeOnGUI)
            {
                // Appends to any pending message with a newline separator and keeps it shown until
                // two seconds from now.
                message = message + (message != string.Empty ? "\n" : string.Empty) + messageText;
                messageEndDate = Time.time + 2f;
            }
            Cyrotor.Diagnostics.Log(messageText);
        }
        if (Input.GetKeyDown(KeyBinding.NextCurveProfile))
        {
            CurveProfileIndex = (CurveProfileIndex + 1) % Profiles.Length;
            string messageText = string.Format("[{0}] Switching to CurveProfile [{1}] \n", this.name, this.GetProfileName(CurveProfileIndex));
            if (ShowChangeOnGUI)
            {
                message = message + (message != string.Empty ? "\n" : string.Empty) + messageText;
                messageEndDate = Time.time + 2f;
            }
            Cyrotor.Diagnostics.Log(messageText);
        }
        // Re-evaluated on every call, so the camera unlocks as soon as the popup manager is no
        // longer visible.
        this.Locked = this.popupWindowManager != null ? this.popupWindowManager.IsVisible : false;
    }

    protected override bool GetActionMouseGrabbing()
    {
        // The mouse grab button counts only when it was already held in the last frame.
        return (Input.GetMouseButton(this.KeyBinding.MouseGrabButtonIndex) && this.lastFrameMouseGrabbing) || Input.GetKey(KeyBinding.Grab0) || Input.GetKey(KeyBinding.Grab1);
    }

    protected override float GetMouseScrollValue()
    {
        return Input.GetAxis(KeyBinding.ScrollAxis) * KeyBinding.UnityScrollWheelToOneScrollEvent;
    }

    protected override bool GetResetRotation()
    {
        // Either the key or the named Unity button triggers a reset; an empty button name
        // contributes false.
        return Input.GetKey(KeyBinding.ResetRotation) || GetUnityButtonSafely(KeyBinding.ResetRotationButton);
    }

    protected override bool GetActionFocus()
    {
        return Input.GetKeyDown(this.KeyBinding.Focus);
    }

    protected override Vector4 GetBaseKeyboardAndControllerMove()
    {
        // Components are x = left/right, y = up/down, z = forward/backward and w = rotation.
        // Opposite keys cancel, so holding Forward and Backward gives z = 0, and holding both
        // slots of one action still adds only 1.
        Vector4 deltaKeyboardMove = default(Vector4);
        if (Input.GetKey(KeyBinding.Forward0) || Input.GetKey(KeyBinding.Forward1)) deltaKeyboardMove += new Vector4(0, 0, +1, 0);
        if (Input.GetKey(KeyBinding.Backward0) || Input.GetKey(KeyBinding.Backward1)) deltaKeyboardMove += new Vector4(0, 0, -1, 0);
        if (Input.GetKey(KeyBinding.Left0) || Input.GetKey(KeyBinding.Left1)) deltaKeyboardMove += new Vector4(-1, 0, 0, 0);
        if (Input.GetKey(KeyBinding.Right0) || Input.GetKey(KeyBinding.Right1)) deltaKeyboardMove += new Vector4(+1, 0, 0, 0);
        if (Input.GetKey(KeyBinding.Up0) || Input.GetKey(KeyBinding.Up1)) deltaKeyboardMove += new Vector4(0, +1, 0, 0);
        if (Input.GetKey(KeyBinding.Down0) || Input.GetKey(KeyBinding.Down1)) deltaKeyboardMove += new Vector4(0, -1, 0, 0);
        if (Input.GetKey(KeyBinding.RotateLeft0) || Input.GetKey(KeyBinding.RotateLeft1)) deltaKeyboardMove += new Vector4(0, 0, 0, -1);
        if (Input.GetKey(KeyBinding.RotateRight0) || Input.GetKey(KeyBinding.RotateRight1)) deltaKeyboardMove += new Vector4(0, 0, 0, +1);

        // Axis readings are added on top of key input, so a held Forward key plus a full forward
        // axis gives z = 2; nothing clamps the sum here.
        deltaKeyboardMove += new Vector4(GetUnityAxisSafely(KeyBinding.LeftRightAxis), GetUnityAxisSafely(KeyBinding.UpDownAxis), GetUnityAxisSafely(KeyBinding.FrontBackAxis), GetUnityAxisSafely(KeyBinding.RotateAxis));

        return deltaKeyboardMove;
    }

    private float GetUnityAxisSafely(string axisName)
    {
        try
        {
            if (!string.IsNullOrEmpty(axisName))
            {
                return Input.GetAxis(axisName);
            }
        }
        catch(System.ArgumentException ex)
        {
            // Unity throws ArgumentException for an axis name that is not set up in the Input
            // Manager. The error is logged only the first time for each name, and 0 is returned so
            // movement continues.
            if(this.reportedBindingError == null)
            {
                this.reportedBindingError = new HashSet<string>();
            }
            if(!this.reportedBindingError.Contains(axisName))
            {
                this.reportedBindingError.Add(axisName);
                Cyrotor.Diagnostics.LogError("Axis name {0} not found. {1}", axisName, ex.Message);
            }
        }
        return 0f;
    }

    private bool GetUnityButtonSafely(string buttonName)
    {
        try
        {
            if (!string.IsNullOrEmpty(buttonName))
            {
                return Input.GetButton(buttonName);
            }
        }
        catch(System.ArgumentException ex)
        {
            // Works like GetUnityAxisSafely: an unknown or empty button reads as not pressed, and
            // the failure is logged once per name.
            if(this.reportedBindingError == null)
            {
                this.reportedBindingError = new HashSet<string>();
            }
            if(!this.reportedBindingError.Contains(buttonName))
            {
                this.reportedBindingError.Add(buttonName);
                Cyrotor.Diagnostics.LogError("Button name {0} not found. {1}", buttonName, ex.Message);
            }
        }
        return false;
    }
}
