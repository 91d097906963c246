/*
 * Turns Lean Touch finger input into simulated mouse input, key taps and viewport changes. Finger
 * down, update, up and tap handlers drive the TouchState machine. They record fingers in touch
 * order so the oldest is primary, and they issue move, press, release, click and wheel calls on
 * the virtual mouse. ProcessInput detects multi-finger taps that send Escape, a click or a
 * pause-menu toggle. Update maps the state to the virtual mouse state, sets the edge-panning rate
 * and pans the magnified viewport. OnMessage rewrites mouse position messages to the virtual
 * position while fingers are down, and Start registers the device as the touch service once
 * input-type detection is bound.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Interactions;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Magnification;
using Lean.Touch;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Cyrotor.Mercury.Input
{
  /// <summary>
  /// Custom Humankind <c cref="IInteractionDevice"/> that uses the Lean Touch package to manage screen input and simulate mouse inputs to Humankind.
  /// </summary>
  public class InteractionDevice_LeanTouchDrivenMouse : InteractionDevice_VirtualMouse, ITouchService, IService
  {
    /// <summary>
    /// Modes for simulating touch with the mouse, chosen by the touchSimulation setting.
    /// </summary>
    private enum TouchSimulationMode
    {
      Disabled,
      MixedMouseAndTouch,
      OnlyTouch,
    }

    /// <summary>
    /// States of the finger gesture machine; Update maps each to a virtual mouse state and the
    /// finger handlers switch on it to choose which mouse events to send. In AwaitingNoFingers all
    /// finger input is ignored until ProcessInput sees no fingers and resets to NoFingers.
    /// </summary>
    public enum TouchState
    {
      NoFingers = 0,
      SingleFinger = 1,
      SingleFingerMagnified = 2,
      SingleFingerDrag = 3,
      SingleFingerLongPress = 4,
      MultiFingerDrag = 5,
      AwaitingNoFingers = 6,
    }

    #region Settings

    [SerializeField, Header("Virtual Mouse")]
    [Tooltip("Hold this button to simulate touch input through mouse.")]
    private TouchSimulationMode touchSimulation;
    [SerializeField, Tooltip("When using 'MixedMouseAndTouch' mode, hold this key to enable touch simulation.")]
    private KeyCode touchSimulationToggleKey = KeyCode.LeftControl;
    /// <summary>
    /// Seconds a finger must stay within minDragDistance screen pixels of its start to become a
    /// long press; moving farther than that sooner starts a drag instead.
    /// </summary>
    [SerializeField]
    private float longPressDuration = 0.25f;
    [SerializeField]
    private float minDragDistance = 10f;
    /// <summary>
    /// Scale from pinch ratio change to wheel steps: with 25, a pinch ratio of 1.04 adds 1.0 to the
    /// wheel accumulator, which is one scroll step.
    /// </summary>
    [SerializeField]
    private float pinchToWheelMultiplier = 25f;

    /// <summary>
    /// Exact count of tapped fingers for the back gesture; because DetectMultiFingerTap needs an
    /// exact match, with 2 and 3 a three-finger tap toggles the pause menu without also going back.
    /// </summary>
    [SerializeField, Min(2f)]
    private int backNumberOfFingersRequired = 2;
    [SerializeField, Min(2f)]
    private int togglePauseMenuNumberOfFingersRequired = 3;
    /// <summary>
    /// Largest spread, as measured by LeanGesture.GetScreenDistance over the tapped fingers, that
    /// still counts as one multi-finger tap.
    /// </summary>
    [SerializeField]
    private float escapeMultiTapMaxDistance = 20000f;

    public Vector2 TouchCursorSize;
    public Texture TouchCursorTexture;
    public Texture TouchCursorTextureFull;
    public Texture TouchCursorDragTexture;

    /// <summary>
    /// Edge-panning rate written to the camera while fingers are down and the state is not
    /// SingleFingerMagnified; otherwise the rate captured from the camera mover is restored.
    /// </summary>
    [SerializeField]
    private float edgePanningMarginDuringTouch = 1f;
    /// <summary>
    /// Extra scale on the magnified viewport pan computed in Update.
    /// </summary>
    [SerializeField]
    private float panningMultiplier = 1f;

    /// <summary>
    /// Whether finger motion pans the magnified viewport in Update; handlers turn it off for long
    /// presses, magnified drags and camera-only modes, and back on when fingers lift.
    /// </summary>
    private bool allowPanning = true;


    /// <summary>
    /// Multiplies the pinch ratio change before it is added to currentPinchFactor; with 5, a pinch
    /// ratio of 1.1 adds 0.5, half a magnification step.
    /// </summary>
    [SerializeField, Header("Magnifying Glass")]
    [Min(0.1f)]
    [Tooltip("Scale pinch delta when magnifying.")]
    private float pinchScaleFactor = 5f;


    public float DebugDrawColorAlpha = 0.5f;
    [SerializeField, Header("Debug Draw")]
    private int debugDrawReticleNumberOfFingersRequired = 3;

    #endregion

    private IInputVirtualisationService inputVirtualisationService;

    /// <summary>
    /// Mouse button held by the current drag, or ushort.MaxValue (the same value as NoDragId) when
    /// none; EndDrag sends MouseUp only when a real button is held.
    /// </summary>
    private ushort dragButtonId = ushort.MaxValue;
    /// <summary>
    /// Fingers in the order they went down; the first node is the primary finger that drives
    /// single-finger gestures and gates multi-finger updates.
    /// </summary>
    private readonly LinkedList<LeanFinger> fingerList = new LinkedList<LeanFinger>();
    private IDetectInputTypeService detectInputService;

    #region Accessors

    public TouchState State
    {
      get => state;
      set
      {
        if (state == value)
        {
          return;
        }

        state = value;
      }
    }

    /// <summary>
    /// Relies on detectInputService, which Start binds asynchronously.
    /// </summary>
    public bool IsTouchActive => IsActive && detectInputService.GetLastInputType() == InputType.Touch;

    /// <summary>
    /// True if any finger is held down and over threshold size
    /// </summary>
    public bool IsFingerDragging => State == TouchState.SingleFingerDrag || State == TouchState.MultiFingerDrag;

    public bool IsFingerLongPressing => State == TouchState.SingleFingerLongPress;

    /// <summary>
    /// Set by ProcessInput in the call that detects a back multi-finger tap, and cleared at the
    /// start of the next call.
    /// </summary>
    public bool IsFingerCancelling { get; private set; }

    public Vector2 IdealPositionForVirtualScreen => Position;

    #endregion

    #region Drag/Down Helpers

    /// <summary>
    /// Begins a mouse drag with the given button for a finger that has already moved. While
    /// magnifying, the drag starts only if allowed; it then suspends viewport panning and marks the
    /// drag as magnified so EndDrag restores panning. Otherwise it returns with State unchanged.
    /// </summary>
    private void StartDrag(LeanFinger finger, ushort buttonID, bool allowDuringMagnification)
    {
      Log($"StartDrag({finger.Index}, {finger.ScreenPosition}, {buttonID})");

      // all ways of starting a drag should hide the tooltip
      ShowTooltips = false;

      isMagnifiedDrag = false;

      if (IsMagnifying)
      {
        if (allowDuringMagnification)
        {
          Log("StartDrag while magnified.  Disabling panning of magnified screen.");
          allowPanning = false;
          isMagnifiedDrag = true;
        }
        else
        {
          Log("StartDrag ignored because screen is currently magnified.");
          return;
        }
      }

      dragButtonId = buttonID;
      State = TouchState.SingleFingerDrag;

      // Pressing at the finger's start and then moving to its current point makes the drag begin
      // where the touch began, not where the threshold was crossed.
      MouseMove(Position, finger.StartScreenPosition);
      MouseDown(buttonID);
      MouseMove(finger.StartScreenPosition, finger.ScreenPosition);

      // Later updates add finger deltas to this anchor to move the cursor.
      dragAnchorPosition = finger.ScreenPosition;
    }

    private Vector2 dragAnchorPosition;
    private bool isMagnifiedDrag;

    /// <summary>
    /// Releases the button the drag holds and removes the ForceEndDrag subscription made by
    /// StartMultiFingerDrag while magnifying. It also restores panning after a magnified drag; with
    /// no button held it does only this bookkeeping.
    /// </summary>
    private void EndDrag()
    {
      Log($"EndDrag: dragButtonId = {dragButtonId}");
      if (IsMagnifying)
      {
        VirtualScreen.OnDisableMagnification -= ForceEndDrag;
      }

      if (isMagnifiedDrag)
      {
        Log("EndDrag while magnified.  Enabling panning of magnified screen.");
        allowPanning = true;
      }

      if (dragButtonId == ushort.MaxValue)
      {
        return;
      }

      MouseUp(dragButtonId);
      dragButtonId = ushort.MaxValue;
    }

    /// <summary>
    /// Runs when magnification is turned off during a multi-finger drag, so the held button is
    /// released and the state machine returns to NoFingers.
    /// </summary>
    private void ForceEndDrag()
    {
      EndDrag();
      State = TouchState.NoFingers;
      return;
    }

    /// <summary>
    /// Switches to MultiFingerDrag. Unless a single-finger drag already holds a button, it presses
    /// the left button at the primary finger and resets the wheel accumulator so pinch scrolling
    /// starts from zero.
    /// </summary>
    private void StartMultiFingerDrag()
    {
      Log("StartMultiFingerDrag");

      ShowTooltips = false;

      if (IsMagnifying)
      {
        // Removed again by EndDrag if magnification is still on then.
        VirtualScreen.OnDisableMagnification += ForceEndDrag;
      }
      bool wasDragging = State == TouchState.SingleFingerDrag;

      State = TouchState.MultiFingerDrag;

      // if we are use finger pinch to magnify the already-down mouse button, don't re-mouse-down
      if (wasDragging)
      {
        return;
      }

      // Requires a non-empty fingerList, which holds because both callers run in OnFingerDown
      // after the finger is added.
      LeanFinger firstFinger = fingerList.First.Value;
      MouseMove(Position, firstFinger.ScreenPosition);
      MouseDown(0);
      dragButtonId = 0;
      dragAnchorPosition = firstFinger.ScreenPosition;

      zoomAccumulator = 0;
    }

    #endregion

    #region IService implementation

    protected override void Awake()
    {
      // Keeps the base device setup, so the Start and Update logic below runs on a live instance.
      base.Awake();
    }

    /// <summary>
    /// Registers this device as ITouchService only after the input-type detection service is bound,
    /// so IsTouchActive has a service to query.
    /// </summary>
    protected override IEnumerator Start()
    {
      base.Start();

      yield return Services.DoWaitForBindService<IDetectInputTypeService>(
        service => { detectInputService = service; });

      Services.AddService<ITouchService>(this);
    }

    #endregion

    #region Behaviours

    /// <summary>
    /// Runs each frame: refreshes services and the edge-panning rate, maps State to the virtual
    /// mouse state, pans the magnified viewport from finger motion and tracks the construction-mode
    /// flag.
    /// </summary>
    protected void Update()
    {
      gameplaySettingsService = gameplaySettingsService ?? Services.GetService<IGameplaySettingsService>();

      // The camera mover is looked up until found; the frame that finds it only records its
      // current rate as the default, so the touch rate applies from the next frame.
      if (cameraMover == null)
      {
        var cameraZoomRatioProvider = RenderContextAccess.GetInstance<ICameraZoomRatioProvider>(0);
        cameraMover = cameraZoomRatioProvider as AbstractMercuryCameraMover;
        defaultEdgePanningRate = cameraMover != null
          ? cameraMover.EdgePanningRate
          : defaultEdgePanningRate;
      }
      else
      {
        float newRate = (LeanTouch.Fingers.Count > 0) && IsActive
                        && (State != TouchState.SingleFingerMagnified)
          ? edgePanningMarginDuringTouch
          : defaultEdgePanningRate;

        if (gameplaySettingsService != null)
        {
          gameplaySettingsService.EdgePanningRate = newRate;
        }

        cameraMover.EdgePanningRate = newRate;
      }

      // Down while a finger presses the virtual button, Hover during a long press when tooltips
      // are shown, Inactive when idle or awaiting release; an unknown value throws.
      switch (State)
      {
        case TouchState.NoFingers:
          mouseState = VirtualMouseState.Inactive;
          break;

        case TouchState.SingleFinger:
        case TouchState.SingleFingerMagnified:
        case TouchState.SingleFingerDrag:
          mouseState = VirtualMouseState.Down;
          break;

        case TouchState.SingleFingerLongPress:
          mouseState = VirtualMouseState.Hover;
          break;

        case TouchState.MultiFingerDrag:
          mouseState = VirtualMouseState.Down;
          break;

        case TouchState.AwaitingNoFingers:
          mouseState = VirtualMouseState.Inactive;
          break;

        default:
          throw new ArgumentOutOfRangeException();
      }

      // If magnifying, move the viewport instead of mouse.
      if (IsMagnifying && allowPanning)
      {
        // Averaged motion of all current fingers; a frame with no motion returns here and also
        // skips the construction-mode bookkeeping below.
        var screenDelta = LeanGesture.GetScreenDelta(LeanTouch.Fingers);

        if (screenDelta == Vector2.zero)
        {
          return;
        }

        // X is negated and Y is not, and both are divided by screen size and scaled by
        // magnification: a 100-pixel move right on a 2000-pixel-wide screen at factor 2 with
        // multiplier 1 shifts the viewport by -0.1 in X.
        Vector2 viewportOffset = screenDelta * new Vector2(
                                   (-1f / Screen.width) * VirtualScreen.MagnifyingFactorWhenEnabled * panningMultiplier,
                                   (1f / Screen.height) * VirtualScreen.MagnifyingFactorWhenEnabled *
                                   panningMultiplier);
        VirtualScreen.TranslateViewportByDelta(viewportOffset);
      }

      // Clears the flag on the first frame in construction mode and re-arms it whenever another
      // cursor is active.
      if (IsConstructionMode)
      {
        if (centerVirtualMousePositionOnFirstFrame)
        {
          centerVirtualMousePositionOnFirstFrame = false;
        }
      }
      else
      {
        centerVirtualMousePositionOnFirstFrame = true;
      }
    }

    /// <summary>
    /// While fingers are down, rewrites mouse position messages to the virtual cursor position;
    /// when the device is inactive every message passes through unchanged.
    /// </summary>
    protected override InteractionResponse OnMessage(ref Message message)
    {
      if (!IsActive)
      {
        return InteractionResponse.Continue;
      }

      // If any fingers are down, take over from the physical mouse
      bool fingerDown = fingerList.Count > 0;
      // The flag stays set after fingers lift until the next mouse motion message clears it.
      overwriteMouseUpdate |= fingerDown;

      if (overwriteMouseUpdate)
      {
        switch (message.ID)
        {
            // PC_VK_MOUSE_MOTION
          case 36:
            overwriteMouseUpdate = false;
            return InteractionResponse.Continue;

            // PC_VK_MOUSE_POSITION
          case 40:
            // Position is cast through short to fit the 16-bit fields.
            message.Parameter = new UIntParameter64
            {
              UInt16_0 = (ushort)(short)Position.x,
              UInt16_1 = (ushort)(short)Position.y,
              UInt16_2 = 0, //Sets whether the mouse should warp when its position is set
              UInt16_3 = 4 //disable warping for mouse motion messages
            };
            break;
        }
      }

      return InteractionResponse.Continue;
    }

    #endregion

    public static float PinchScaleVelocity;

    /// <summary>
    /// Main driver of mouse simulation.
    ///
    /// Process a single (synchronous) set of updates for the current fingers.
    /// </summary>
    protected override void ProcessInput()
    {
      // Clears the cancel flag, resets State when no fingers remain and re-applies the current
      // position. It then checks for the back and pause-menu taps; both fire in one call only if
      // their finger counts are equal.
      IsFingerCancelling = false;
      int fingerCount = LeanTouch.Fingers.Count;
      if (fingerCount == 0)
      {
        State = TouchState.NoFingers;
      }

      SetPosition(Position);

      // Reset momentum if less than 2 fingers, otherwise keep delta until the fingers
      // were released.
      if (fingerCount <= 1)
      {
        PinchScaleVelocity = 0;
      }

      if (DetectMultiFingerTap(backNumberOfFingersRequired))
      {
        IsFingerCancelling = true;

        // send escape, or, if there is none, a mouse click at center
        // this fixes the problem of sending multifinger escape multiple times and closing too many screens
        if ((IsArmyMode && !IsArmyMoveMode) || IsHelpLayerShown)
        {
          // Army mode without move mode means the cursor is an ArmyCursor and not a
          // BattleUnitCursor; then Escape is sent, otherwise a right click at ResetCursorPosition.
          KeyTap(KeyCode.Escape);
        }
        else
        {
          MouseClick(ResetCursorPosition, 1);
        }

        ShowTooltips = false;
      }

      // The pause toggle works only while a presentation is running; an open help layer is first
      // closed with Escape.
      if (Cyrotor.Mercury.Presentation.Presentation.IsPresentationRunning &&
          DetectMultiFingerTap(togglePauseMenuNumberOfFingersRequired))
      {
        if (IsHelpLayerShown)
        {
          KeyTap(KeyCode.Escape);
        }

        WindowsUtils.PauseMenuController.TogglePauseMenu();
        ShowTooltips = false;
      }
    }

    /// <summary>
    /// True when the presentation cursor is an army or battle-unit cursor.
    /// </summary>
    static private bool IsArmyMode =>
      Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController != null
      && (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor
          || Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor);

    /// <summary>
    /// Within army mode, true unless the cursor is an ArmyCursor, with a BattleUnitCursor always
    /// counting.
    /// </summary>
    static private bool IsArmyMoveMode =>
      IsArmyMode
      && (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController?.CurrentCursor is ArmyCursor)
          || Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController?.CurrentCursor is BattleUnitCursor);

    static private bool IsConstructionMode =>
      Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController != null
      && Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseConstructiblePlacementCursor;

    /// <summary>
    /// In these modes a first finger neither moves nor presses the virtual mouse, and a second
    /// finger during a long press ends it.
    /// </summary>
    static private bool IsCameraMovementOnly => IsArmyMoveMode || IsConstructionMode;

    static private bool IsHelpLayerShown
    {
      get
      {
        HelpLayerScreen window = WindowsUtils.GetWindow<HelpLayerScreen>();
        return window != null && window.Shown;
      }
    }

    /// <summary>
    /// True only when the current cursor is a BattleUnitCursor and the first raycast target at the
    /// position is a battle unit whose GUID matches the cursor's unit; later targets are not
    /// checked.
    /// </summary>
    static private bool IsPositionOverSelectedArmy(Vector2 position)
    {
      var cursorController = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController;

      if (cursorController == null)
      {
        return false;
      }

      var battleUnitCursor = cursorController.CurrentCursor as BattleUnitCursor;

      var targets = new List<PresentationEntity>();
      cursorController.FillWithRaycastedCursorTargets(position, targets);

      var cursor = targets.Count > 0
        ? targets[0] as PresentationBattleUnit
        : null;

      return (battleUnitCursor != null)
             && (cursor != null)
             && (battleUnitCursor.BattleUnitGuid == (SimulationEntityGUID)cursor.SimulationEntityGuid);
    }

    const ushort NoDragId = ushort.MaxValue;

    private IGameplaySettingsService gameplaySettingsService;

    private AbstractMercuryCameraMover cameraMover;

    bool centerVirtualMousePositionOnFirstFrame = true;

    #region Touch Events

    /// <summary>
    /// A tap by the primary finger in an idle or single-finger state becomes a left click at the
    /// tap position and resets State; taps during drags, long presses or while awaiting release are
    /// ignored.
    /// </summary>
    private void OnFingerTap(LeanFinger finger)
    {
      switch (State)
      {
        case TouchState.NoFingers:
        case TouchState.SingleFinger:
        case TouchState.SingleFingerMagnified:
          if (IsPrimaryFinger(finger))
          {
            MouseClick(finger.ScreenPosition, 0);
            State = TouchState.NoFingers;
            ShowTooltips = false;
          }

          break;
        case TouchState.SingleFingerDrag:
        case TouchState.SingleFingerLongPress:
        case TouchState.MultiFingerDrag:
        case TouchState.AwaitingNoFingers:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// The finger is added before the switch, so a first finger becomes primary, and a second
    /// finger in SingleFinger or SingleFingerMagnified turns the gesture into a multi-finger one.
    /// </summary>
    void OnFingerDown(LeanFinger finger)
    {
      fingerList.AddLast(finger);

      switch (State)
      {
        case TouchState.NoFingers:
          // Touching the selected battle unit starts a right-button drag at once, even while
          // magnified, without waiting for the drag threshold.
          if (IsPositionOverSelectedArmy(finger.ScreenPosition))
          {
            ShowTooltips = false;
            StartDrag(finger, 1, true);
          }
          else if (IsCameraMovementOnly)
          {
            // In camera-only modes the cursor is not moved to the finger and viewport panning is
            // turned off.
            ShowTooltips = false;
            State = TouchState.SingleFinger;
            allowPanning = false;
          }
          else if (IsMagnifying)
          {
            State = TouchState.SingleFingerMagnified;
            MouseMove(Position, finger.ScreenPosition);
            // Let user go up or down then left or right after clicking, to pan magnified mode
            allowPanning = true;
          }
          else
          {
            ShowTooltips = false;
            MouseMove(Position, finger.ScreenPosition);
            State = TouchState.SingleFinger;
          }

          break;
        case TouchState.SingleFingerMagnified:
          // Convert this down to a multifingerdrag
          StartMultiFingerDrag();

          // Make sure magnification level is valid although it should already be a valid number before
          if (currentMagnificationLevel >= VirtualScreen.MagnifyingStepCount)
          {
            currentMagnificationLevel = VirtualScreen.MagnifyingStepCount - 1;
          }

          // Starts mid-band for the current level. With level 1 the factor is 1.5, so the pinch
          // ratio must rise by 0.1 at scale 5 before AddMagnifyingFactorDelta reaches another
          // level. Since currentMagnificationLevel starts at int.MaxValue, the clamp above gives
          // the top step on first use.
          currentPinchFactor = currentMagnificationLevel + 0.5f;

          break;
        case TouchState.SingleFinger:
        case TouchState.SingleFingerDrag:
          // A second finger during the right-button army drag cancels it: the cursor returns to
          // where the drag began before release, and input is ignored until all fingers lift.
          if (dragButtonId == 1)
          {
            // to end drag gracefully, we move back first before releasing, so the end of the drag registers in the
            // right position
            State = TouchState.AwaitingNoFingers;
            LeanFinger firstFinger = fingerList.First.Value;
            MouseMove(Position, firstFinger.StartScreenPosition);
            EndDrag();
          }
          else
          {
            StartMultiFingerDrag();
          }

          break;
        case TouchState.SingleFingerLongPress:
          // exit the long-press tooltip hover state on the second touch if only touch is used
          if (IsCameraMovementOnly)
          {
            State = TouchState.AwaitingNoFingers;
            // we still send the second finger as a mouse click to exit tooltip mode
            MouseClick(ResetCursorPosition, 1);
          }

          break;
        case TouchState.MultiFingerDrag:
        case TouchState.AwaitingNoFingers:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Handles movement of one finger; the multi-finger branch acts only for the primary finger
    /// because it reads all fingers at once through LeanGesture.
    /// </summary>
    private void OnFingerUpdate(LeanFinger finger)
    {
      switch (State)
      {
        case TouchState.NoFingers:
          Diagnostics.LogWarning($"Received finger update in state {State}. Should not be here.");
          break;
        case TouchState.SingleFinger:
        case TouchState.SingleFingerMagnified:
          // With defaults, a finger still within 10 pixels of its start after 0.25 seconds becomes
          // a long press with tooltips shown. One that moved over 10 pixels before then starts a
          // left-button drag, unless the magnified state is panning the viewport.
          if (finger.Set &&
              finger.Age > longPressDuration &&
              finger.GetStartScreenDistance(finger.ScreenPosition) < minDragDistance)
          {
            State = TouchState.SingleFingerLongPress;
            ShowTooltips = true;

            allowPanning = false;
          }

          if (finger.Set &&
              finger.Age < longPressDuration &&
              finger.GetStartScreenDistance(finger.ScreenPosition) > minDragDistance &&
              !(state == TouchState.SingleFingerMagnified && allowPanning))
          {
            ShowTooltips = false;
            StartDrag(finger, /*PC_VKMouseButtons.PC_VK_LEFTMOUSEBUTTON*/ 0, true);
          }

          break;
        case TouchState.SingleFingerDrag:
          if (IsPrimaryFinger(finger))
          {
            // Adding each delta moves the cursor relative to the anchor set in StartDrag.
            dragAnchorPosition += finger.ScreenDelta;
            MouseMove(Position, dragAnchorPosition);
          }

          break;
        case TouchState.SingleFingerLongPress:
          if (IsPrimaryFinger(finger))
          {
            MouseMove(Position, finger.ScreenPosition);
          }

          break;
        case TouchState.MultiFingerDrag:
          if (IsPrimaryFinger(finger))
          {
            if (IsMagnifying)
            {
              // While magnified, the pinch changes the magnification level instead of moving the
              // cursor.
              AddMagnifyingFactorDelta(LeanGesture.GetPinchRatio(LeanTouch.Fingers) - 1f);
            }
            else
            {
              Vector2 screenDelta = LeanGesture.GetScreenDelta(LeanTouch.Fingers);
              dragAnchorPosition += screenDelta;
              MouseMove(Position, dragAnchorPosition);
              SimulateMouseScrollWheel();
            }
          }

          break;
        case TouchState.AwaitingNoFingers:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private int currentMagnificationLevel = int.MaxValue;
    private float currentPinchFactor;
    private float zoomAccumulator;

    /// <summary>
    /// Adds the scaled pinch change to currentPinchFactor, floored at 0, and maps it to a level.
    /// With MagnifyingStepCount 3, max is 4: a factor of 2.5 gives floor 2, times 4/3 is 2.67,
    /// truncated to level 2; 0.9 gives level 0.
    /// </summary>
    private void AddMagnifyingFactorDelta(float delta)
    {
      currentPinchFactor = Mathf.Max(currentPinchFactor + delta * pinchScaleFactor, 0);

      int max = VirtualScreen.MagnifyingStepCount + 1;
      currentMagnificationLevel = (int)FlatLerpInRange(currentPinchFactor, 0, max, max);

      VirtualScreen.SetMagnificationLevel(currentMagnificationLevel);
    }

    /// <summary>
    /// Splits [min, max] into stepCount bands and maps band index k to min + k * range / (stepCount
    /// - 1).
    /// </summary>
    private static float FlatLerpInRange(float value, float min, float max, float stepCount)
    {
      float range = max - min;
      return Mathf.Floor((value - min) / range * stepCount) * (range / (stepCount - 1f)) + min;
    }

    /// <summary>
    /// Requires a non-empty fingerList.
    /// </summary>
    private bool IsPrimaryFinger(LeanFinger finger)
    {
      return finger == fingerList.First.Value;
    }

    /// <summary>
    /// Turns the pinch ratio into whole wheel steps and keeps the fraction. At 25, a ratio of 1.02
    /// adds 0.5 a frame; the second frame reaches 1.0, sends WheelScroll(0, -1) and leaves 0. A
    /// total of -1.3 sends +1 and keeps -0.3, since the remainder keeps the accumulator's sign.
    /// </summary>
    private void SimulateMouseScrollWheel()
    {
      float zoom = LeanGesture.GetPinchRatio(LeanTouch.Fingers, 0);
      zoomAccumulator += zoom * pinchToWheelMultiplier - pinchToWheelMultiplier;

      int accruedMagnificationFactor = (int)zoomAccumulator;

      // Clamp at 1 because this value gets truncated into an int before it's passed along outside the touch service.
      if (Mathf.Abs(zoomAccumulator) >= 1)
      {
        zoomAccumulator %= 1 * Mathf.Sign(zoomAccumulator);
      }

      if (accruedMagnificationFactor != 0)
      {
        WheelScroll(0, -accruedMagnificationFactor);
      }
    }

    /// <summary>
    /// Removing the finger first means that when the primary finger lifts, the next-oldest becomes
    /// primary.
    /// </summary>
    private void OnFingerUp(LeanFinger finger)
    {
      fingerList.Remove(finger);

      if (State == TouchState.SingleFinger)
      {
        allowPanning = true;
        // A finger lifted before reaching the drag or long-press threshold counts as a left click
        // at its release position.
        MouseClick(finger.ScreenPosition, 0);
      }

      if (State == TouchState.SingleFingerDrag)
      {
        EndDrag();
      }

      if (State == TouchState.MultiFingerDrag)
      {
        // When the last finger of a multi-finger drag lifts, the button is released and
        // ProcessInput resets State once no fingers remain; with one finger left the button stays
        // down and that finger continues a single-finger drag.
        switch (fingerList.Count)
        {
          case 0:
            EndDrag();
            break;
          case 1:
            State = TouchState.SingleFingerDrag;
            break;
        }
      }

      // Re-enable panning once fingers come off the screen
      if (!IsCameraMovementOnly)
      {
        allowPanning = true;
      }
    }

    #endregion

    /// <summary>
    /// Fixed point for right clicks sent by the back gesture and by a second finger during a long
    /// press.
    /// </summary>
    private static readonly Vector2 ResetCursorPosition = new Vector2(960, 540);

    /// <summary>
    /// Shared scratch list cleared and refilled on each DetectMultiFingerTap call.
    /// </summary>
    static List<LeanFinger> tmpFingersList = new List<LeanFinger>(10);

    /// <summary>
    /// True when exactly numberOfFingers fingers lifted as unexpired taps and their screen distance
    /// is within escapeMultiTapMaxDistance; more or fewer tapped fingers return false.
    /// </summary>
    private bool DetectMultiFingerTap(int numberOfFingers)
    {
      tmpFingersList.Clear();

      for (int i = 0; i < LeanTouch.Fingers.Count; i++)
      {
        LeanFinger finger = LeanTouch.Fingers[i];
        if (finger.Up && finger.Tap && !finger.Expired)
        {
          tmpFingersList.Add(finger);
        }
      }

      if (tmpFingersList.Count != numberOfFingers)
      {
        return false;
      }

      if (LeanGesture.GetScreenDistance(tmpFingersList) > escapeMultiTapMaxDistance)
      {
        return false;
      }

      return true;
    }


    private VirtualScreenController VirtualScreen => VirtualScreenController.Instance;

    /// <summary>
    /// False when no VirtualScreenController instance exists, which turns off every magnification
    /// path.
    /// </summary>
    private bool IsMagnifying => VirtualScreen != null && VirtualScreen.IsMagnifying;

    private bool overwriteMouseUpdate;

    private bool drawTouchReticle;
    private TouchState state;
    private Vector2 lastMouseCoordinates;

    private Vector2 lastKnownGoodPosition;

    private float defaultEdgePanningRate;

    bool showTooltips;

    /// <summary>
    /// Each set, including one with an unchanged value, is pushed to the UIManager's tooltip
    /// visibility.
    /// </summary>
    private bool ShowTooltips
    {
      get => showTooltips;
      set
      {
        showTooltips = value;
        (Services.GetService<IUIService>() as UIManager).AreTooltipsVisible = ShowTooltips;
      }
    }
  }
}
