/*
 * Turns gamepad and other non-mouse input into the mouse and key messages the UI already handles.
 * Service binding subscribes a handler that rewrites each cursor-update message (ID 40) with a
 * virtual cursor moved by the stick. Manager start registers action-to-button emulations and looks
 * up the scroll, zoom and cursor actions, but only when the current platform is enabled. Each
 * Update first edge-detects every registered action and sends down and up messages for those whose
 * precondition passes, then turns the scroll and zoom axes into wheel messages. A second handler,
 * running after the UI, may swallow one cursor update after a scroll the UI caught; shutdown
 * unsubscribes both and drops the bound services.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Interactions;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI.Interactables;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Input
{
  public class InputEmulationManager : Manager, IInputEmulationService, IService
  {
    /// <summary>
    /// Bit flags compared with CurrentPlatform in OnManagerStarted; gamepad emulation starts only
    /// when the two share a bit.
    /// </summary>
    [Flags]
    public enum PlatformSupport
    {
      Windows = 1,
      OSX = 2,
      Stadia = 4,
      Other = 32768
    }

    /// <summary>
    /// Names the slots of GamepadKeyTranslation in order, so the literal indices 0 to 5 used in
    /// InitGamepadEmulation read as LeftTrigger through DownDpad; Count is six, the table length.
    /// </summary>
    private enum GamepadEmulationKey
    {
      LeftTrigger,
      RightTrigger,
      LeftDpad,
      RightDpad,
      UpDpad,
      DownDpad,
      Count
    }

    /// <summary>
    /// Indices into EmulationKey.KeyStates: State is the held flag kept from the last update, Down
    /// and Up are this update's press and release edges; Count, three, sizes the array in
    /// CreateEmulationKey.
    /// </summary>
    private enum KeyState
    {
      State,
      Down,
      Up,
      Count
    }

    /// <summary>
    /// Used as bit flags: KeyUpAndDown is KeyUp | KeyDown (2 | 4 = 6) and MouseButtonUpAndDown adds
    /// Mouse (8 | 4 | 2 = 14). EmulationKeyUpdateMessage tests Mouse to pick the message IDs, and
    /// KeyDown and KeyUp to allow each edge.
    /// </summary>
    private enum EmulationMessageTypes
    {
      KeyUp = 2,
      KeyDown = 4,
      KeyUpAndDown = 6,
      Mouse = 8,
      MouseButtonUpAndDown = 14
    }

    /// <summary>
    /// One emulated button or key bound to an action: the action's value is read every update, its
    /// edges are kept in KeyStates, and messages go out through InteractionID stamped with
    /// InputDeviceId.
    /// </summary>
    private class EmulationKey
    {
      public InteractionID InteractionID;

      public ActionID ActionID;

      public StaticString ActionEmulation;

      /// <summary>
      /// A KeyCode value for key emulations, or a mouse button index for mouse emulations;
      /// InitGamepadEmulation pairs 0 with SimulateLeftClick and 1 with the right-click actions.
      /// </summary>
      public ushort SimulatedButton;

      public InputDeviceID InputDeviceId;

      public bool[] KeyStates;

      public InputEmulationManager.EmulationMessageTypes InputFlags;
    }

    /// <summary>
    /// Groups the keys registered by one Add call. The same action name may appear in several
    /// entries, each with its own precondition, as SimulateRightClickUI does for both the right
    /// click and Escape.
    /// </summary>
    private struct ActionNameAndEmulatedKeys
    {
      /// <summary>
      /// A null precondition always passes.
      /// </summary>
      public bool EvaluatePrecondition()
      {
        return this.EmulationPrecondition == null || this.EmulationPrecondition();
      }

      public StaticString ActionName;

      public InputEmulationManager.EmulationKey[] EmulationKeys;

      public Func<bool> EmulationPrecondition;
    }

    /// <summary>
    /// A stick sample with its unscaled time, kept in virtualCursorInputBuffer to tell whether the
    /// stick has held roughly one direction.
    /// </summary>
    private struct InputBufferEntry
    {
      public Vector2 Input;

      public float UnscaledTime;
    }

    /// <summary>
    /// Joystick key codes sent for the triggers and the D-pad, in GamepadEmulationKey order.
    /// </summary>
    private static readonly KeyCode[] GamepadKeyTranslation = new KeyCode[]
    {
      KeyCode.JoystickButton18,
      KeyCode.JoystickButton19,
      KeyCode.JoystickButton14,
      KeyCode.JoystickButton15,
      KeyCode.JoystickButton16,
      KeyCode.JoystickButton17
    };

    /// <summary>
    /// Fixed to Windows (1). With the default supportedPlatforms of Stadia (4), the AND in
    /// OnManagerStarted gives 0, so gamepad emulation starts only if the serialized value includes
    /// Windows.
    /// </summary>
    private static InputEmulationManager.PlatformSupport CurrentPlatform
    {
      get
      {
        return InputEmulationManager.PlatformSupport.Windows;
      }
    }

    /// <summary>
    /// Centres on the 1920x1080 reference layout, which SnapVirtualCursorToScreenPosition rescales
    /// to the real screen.
    /// </summary>
    public void CenterVirtualCursor()
    {
      this.SnapVirtualCursorToScreenPosition(new Vector2(960f, 540f));
    }

    /// <summary>
    /// Takes a position on a 1920x1080 reference and stores it in real pixels, with y flipped
    /// against the screen height. Example: (960, 540) on a 1280x720 screen gives x = 960/1920*1280
    /// = 640 and y = 720 - 540/1080*720 = 360.
    /// </summary>
    public void SnapVirtualCursorToScreenPosition(Vector2 screenPosition)
    {
      this.virtualCursorPosition = new Vector2(screenPosition.x / 1920f * (float)Screen.width, (float)Screen.height - screenPosition.y / 1080f * (float)Screen.height);
    }

    /// <summary>
    /// True when the presentation cursor is an army or battle unit cursor, and false when there is
    /// no cursor controller. The three preconditions below combine this with
    /// AreEventsCaughtByIntrusiveUI.
    /// </summary>
    private static bool IsSelectionUnitCursor()
    {
      return Presentation.Presentation.PresentationCursorController != null && (Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCursor || Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor);
    }

    /// <summary>
    /// Looks these two services up directly instead of using the bound fields. Every emulation key
    /// registered here stores inputEmulationInteractionID as it is now, so those keys send through
    /// the subscription made in DoBindServices.
    /// </summary>
    private void InitGamepadEmulation()
    {
      IInteractionService service = Services.GetService<IInteractionService>();
      IActionMappingService mappingService = Services.GetService<IActionMappingService>();
      // Handler that sees messages after the UI; PostUIMessageHandler uses it to consume one
      // cursor update after a scroll the UI caught.
      this.postUIInteractionID = service.Subscribe("PostUIGamepadToMouseEmulation", new InteractionManager.Callback(this.PostUIMessageHandler), 200, 102);
      // Pressing the center action snaps the virtual cursor to the middle of the screen.
      this.actionCenterMouse = mappingService.Subscribe(new ActionMapper.ActionStateCallback(this.ActionCenterVirtualCursor), new StaticString("Presentation.Generic.CenterVirtualCursor"), ActionState.Down);
      // Each zoom button subscribes for both Down and Up, so one callback can start and stop
      // continuous zooming.
      this.actionZoomInButton = mappingService.Subscribe(new ActionMapper.ActionStateCallback(this.ActionSimulateZoomInCamera), new StaticString("Presentation.Generic.CameraZoomInButton"), ActionState.Down);
      this.actionZoomInButton = mappingService.Subscribe(new ActionMapper.ActionStateCallback(this.ActionSimulateZoomInCamera), new StaticString("Presentation.Generic.CameraZoomInButton"), ActionState.Up);
      this.actionZoomOutButton = mappingService.Subscribe(new ActionMapper.ActionStateCallback(this.ActionSimulateZoomOutCamera), new StaticString("Presentation.Generic.CameraZoomOutButton"), ActionState.Down);
      this.actionZoomOutButton = mappingService.Subscribe(new ActionMapper.ActionStateCallback(this.ActionSimulateZoomOutCamera), new StaticString("Presentation.Generic.CameraZoomOutButton"), ActionState.Up);
      // Axis actions are read by value each frame rather than subscribed. UpdateGamepadEmulation
      // treats an ActionID with UID 0 as absent.
      mappingService.TryGetAction(new StaticString("Presentation.Generic.MoveCursorLeftAndRight"), ref this.virtualCursorHorizontalActionID);
      mappingService.TryGetAction(new StaticString("Presentation.Generic.MoveCursorDownAndUp"), ref this.virtualCursorVerticalActionID);
      mappingService.TryGetAction(new StaticString("Presentation.Generic.UIScroll"), ref this.verticalActionScroll);
      mappingService.TryGetAction(new StaticString("Presentation.Generic.HorizontalUIScroll"), ref this.horizontalActionScroll);
      mappingService.TryGetAction(new StaticString("Presentation.Generic.CameraZoomInAxis"), ref this.actionZoomInAxis);
      mappingService.TryGetAction(new StaticString("Presentation.Generic.CameraZoomOutAxis"), ref this.actionZoomOutAxis);
      mappingService.TryGetAction(new StaticString("Presentation.Camera.CameraPanFrontAndBackAxis"), ref this.actionPanFrontAndBackAxis);
      mappingService.TryGetAction(new StaticString("Presentation.Camera.CameraPanRightAndLeftAxis"), ref this.actionPanRightAndLeftAxis);
      // Mouse-button emulations. The two right-click entries are gated by preconditions, so only
      // the one that fits the current cursor and UI state fires.
      this.AddMouseButtonEmulationFromAction(new StaticString("Presentation.Generic.SimulateLeftClick"), 0, InputDeviceID.Gamepad, this.inputEmulationInteractionID, null);
      this.AddMouseButtonEmulationFromAction(new StaticString("Presentation.Generic.SimulateRightClickGame"), 1, InputDeviceID.Gamepad, this.inputEmulationInteractionID, new Func<bool>(this.EmulationPrecondition_CanMoveShortcutAction));
      this.AddMouseButtonEmulationFromAction(new StaticString("Presentation.Generic.SimulateRightClickUI"), 1, InputDeviceID.Gamepad, this.inputEmulationInteractionID, new Func<bool>(this.EmulationPrecondition_CanBackAction));
      // Same action as the UI right click, but it sends Escape. CanExitAction is the exact
      // negation of CanBackAction, so each press of this action gives either a right click or
      // Escape, never both.
      this.AddKeyCodeEmulationFromAction(new StaticString("Presentation.Generic.SimulateRightClickUI"), KeyCode.Escape, InputDeviceID.Gamepad, this.inputEmulationInteractionID, new Func<bool>(this.EmulationPrecondition_CanExitAction));
      // Triggers: the zoom-out axis drives the left-trigger key (slot 0) and the zoom-in axis
      // drives the right-trigger key (slot 1).
      this.AddKeyCodeEmulationFromAction(new StaticString("Presentation.Generic.CameraZoomOutAxis"), InputEmulationManager.GamepadKeyTranslation[0], InputDeviceID.Gamepad, this.inputEmulationInteractionID, null);
      this.AddKeyCodeEmulationFromAction(new StaticString("Presentation.Generic.CameraZoomInAxis"), InputEmulationManager.GamepadKeyTranslation[1], InputDeviceID.Gamepad, this.inputEmulationInteractionID, null);
      // Axis pairs: a positive value presses the first key and a negative value the second.
      // Left/right maps positive to slot 3 (right) and negative to slot 2 (left); up/down maps
      // positive to slot 4 (up) and negative to slot 5 (down).
      this.AddPositiveAndNegativeKeyCodeEmulationFromAxis(new StaticString("Presentation.Generic.DPadLeftAndRight"), InputEmulationManager.GamepadKeyTranslation[3], InputEmulationManager.GamepadKeyTranslation[2], InputDeviceID.Gamepad, this.inputEmulationInteractionID, null);
      this.AddPositiveAndNegativeKeyCodeEmulationFromAxis(new StaticString("Presentation.Generic.DPadUpAndDown"), InputEmulationManager.GamepadKeyTranslation[4], InputEmulationManager.GamepadKeyTranslation[5], InputDeviceID.Gamepad, this.inputEmulationInteractionID, null);
    }

    /// <summary>
    /// Called from DoShutdown before interactionService is cleared, because the post-UI unsubscribe
    /// goes through it.
    /// </summary>
    private void StopGamepadEmulation()
    {
      this.postUIInteractionID = this.interactionService.Unsubscribe(this.postUIInteractionID);
      this.actionLeftMouseDown.Unsubscribe();
      this.actionLeftMouseUp.Unsubscribe();
      this.actionRightMouseDownGame.Unsubscribe();
      this.actionRightMouseUpGame.Unsubscribe();
      this.actionRightMouseDownUI.Unsubscribe();
      this.actionRightMouseUpUI.Unsubscribe();
      this.actionCenterMouse.Unsubscribe();
    }

    private void ActionCenterVirtualCursor(ActionDefinition actionDefinition, ActionState actionState)
    {
      this.CenterVirtualCursor();
    }

    /// <summary>
    /// Press sets the accumulator to a full +1 step, so a wheel step is sent on the very next
    /// update, and cancels any zoom out. Release only stops further accumulation and leaves the
    /// fraction in place.
    /// </summary>
    private void ActionSimulateZoomInCamera(ActionDefinition actionDefinition, ActionState actionState)
    {
      if (actionState == ActionState.Down)
      {
        this.zoomAccumulator = 1f;
        this.zoomingIn = true;
        this.zoomingOut = false;
        return;
      }
      if (actionState == ActionState.Up)
      {
        this.zoomingIn = false;
      }
    }

    /// <summary>
    /// Mirror of the zoom-in callback, with -1 as the immediate step.
    /// </summary>
    private void ActionSimulateZoomOutCamera(ActionDefinition actionDefinition, ActionState actionState)
    {
      if (actionState == ActionState.Down)
      {
        this.zoomAccumulator = -1f;
        this.zoomingOut = true;
        this.zoomingIn = false;
        return;
      }
      if (actionState == ActionState.Up)
      {
        this.zoomingOut = false;
      }
    }

    /// <summary>
    /// Post-UI filter. ID 37 is the ID SimulateWheelScoll sends; one tagged with device 3, the
    /// value this manager stamps, clears the block flag and is stopped here. ID 40, the message
    /// InputEmulationMessageHandler rewrites, is stopped once while the block flag is set. Every
    /// other message continues.
    /// </summary>
    private InteractionResponse PostUIMessageHandler(ref Message message)
    {
      ushort id = message.ID;
      if (id != 37)
      {
        if (id == 40 && this.blockNextMouseUpdateMessage)
        {
          this.blockNextMouseUpdateMessage = false;
          return InteractionResponse.Stop;
        }
      }
      else if (message.Parameter.UInt16_3 == 3)
      {
        this.blockNextMouseUpdateMessage = false;
        return InteractionResponse.Stop;
      }
      return InteractionResponse.Continue;
    }

    /// <summary>
    /// True while a movie, loading screen, overlay, popup window or intrusive narrator holds the
    /// cursor; in that state the emulated Escape is sent instead of a UI right click.
    /// </summary>
    private bool AreEventsCaughtByIntrusiveUI()
    {
      return this.mouseCursorService.HasKey(MouseCursor.Keys.Movie) || this.mouseCursorService.HasKey(MouseCursor.Keys.LoadingScreen) || this.mouseCursorService.HasKey(MouseCursor.Keys.Overlay) || this.mouseCursorService.HasKey(MouseCursor.Keys.PopupWindow) || (Presentation.Presentation.PresentationNarratorController != null && Presentation.Presentation.PresentationNarratorController.IntrusiveIsDisplayed);
    }

    /// <summary>
    /// Escape fires exactly when the UI right click would not.
    /// </summary>
    private bool EmulationPrecondition_CanExitAction()
    {
      return this.AreEventsCaughtByIntrusiveUI() || InputEmulationManager.IsSelectionUnitCursor();
    }

    /// <summary>
    /// The game right click needs a selection unit cursor and no intrusive UI.
    /// </summary>
    private bool EmulationPrecondition_CanMoveShortcutAction()
    {
      return !this.AreEventsCaughtByIntrusiveUI() && InputEmulationManager.IsSelectionUnitCursor();
    }

    /// <summary>
    /// The UI right click needs neither intrusive UI nor a selection unit cursor.
    /// </summary>
    private bool EmulationPrecondition_CanBackAction()
    {
      return !this.AreEventsCaughtByIntrusiveUI() && !InputEmulationManager.IsSelectionUnitCursor();
    }

    /// <summary>
    /// Runs each frame after UpdateInputEmulation. Scroll axes become wheel messages sent through
    /// the emulation subscription, and zoom state becomes whole wheel steps sent through the
    /// post-UI subscription.
    /// </summary>
    private void UpdateGamepadEmulation()
    {
      if (this.verticalActionScroll.UID != 0U)
      {
        float verticalScrollValue = this.verticalActionScroll.Value;
        if (verticalScrollValue != 0f)
        {
          this.SimulateWheelScoll(0f, verticalScrollValue, 3, this.inputEmulationInteractionID);
          // When the UI consumed the scroll, the next cursor update is blocked after the UI and
          // the matching camera pan axis is reset, so the same stick deflection does not also pan
          // the camera.
          if (UIInteractivityManager.Instance.HasCaughtLastMessage)
          {
            this.blockNextMouseUpdateMessage = true;
            this.actionPanFrontAndBackAxis.ResetValue();
          }
        }
      }
      if (this.horizontalActionScroll.UID != 0U)
      {
        float horizontalScrollValue = this.horizontalActionScroll.Value;
        if (horizontalScrollValue != 0f)
        {
          this.SimulateWheelScoll(horizontalScrollValue, 0f, 3, this.inputEmulationInteractionID);
          if (UIInteractivityManager.Instance.HasCaughtLastMessage)
          {
            this.blockNextMouseUpdateMessage = true;
            this.actionPanRightAndLeftAxis.ResetValue();
          }
        }
      }
      if (this.zoomingIn)
      {
        // If the axis exists and is nonzero, its strength scales the speed; otherwise a held
        // button counts as full strength 1. Only positive strength accumulates.
        float zoomInStrength = (this.actionZoomInAxis.UID == 0U || this.actionZoomInAxis.Value == 0f) ? 1f : this.actionZoomInAxis.Value;
        if (zoomInStrength > 0f)
        {
          this.zoomAccumulator += zoomInStrength * this.zoomSpeed * Time.deltaTime;
        }
      }
      if (this.zoomingOut)
      {
        float zoomOutStrength = (this.actionZoomOutAxis.UID == 0U || this.actionZoomOutAxis.Value == 0f) ? 1f : this.actionZoomOutAxis.Value;
        if (zoomOutStrength > 0f)
        {
          this.zoomAccumulator -= zoomOutStrength * this.zoomSpeed * Time.deltaTime;
        }
      }
      // Whole steps are taken by truncation toward zero and the remainder is kept. Example: after
      // a zoom-in press the accumulator is 1; with zoomSpeed 5 and a 0.02 s frame it becomes 1.1,
      // which sends one step and leaves 0.1. Each later frame adds 0.1, so the next step comes
      // about nine frames on. For -1.1 the divisor is -1 and the remainder stays -0.1.
      int zoomSteps = (int)this.zoomAccumulator;
      if (Mathf.Abs(this.zoomAccumulator) >= 1f)
      {
        this.zoomAccumulator %= 1f * Mathf.Sign(this.zoomAccumulator);
      }
      if (zoomSteps != 0)
      {
        // Zoom steps go out through the post-UI subscription, unlike the scroll axes.
        this.SimulateWheelScoll(0f, (float)zoomSteps, 3, this.postUIInteractionID);
      }
    }

    /// <summary>
    /// Wheel values are scaled by 1000 and packed as 16-bit two's complement, so -0.5 becomes -500,
    /// stored as 65036. After scaling they must fit a short, which limits the input to about
    /// ±32.767.
    /// </summary>
    private void SimulateWheelScoll(float inputWheelX, float inputWheelY, ushort device, InteractionID sourceInteraction)
    {
      inputWheelX *= 1000f;
      inputWheelY *= 1000f;
      Message message = new Message
      {
        ID = 37,
        Parameter = new UIntParameter64
        {
          UInt16_0 = (ushort)((short)inputWheelX),
          UInt16_1 = (ushort)((short)inputWheelY),
          UInt16_2 = 0,
          UInt16_3 = device
        }
      };
      sourceInteraction.SendMessage(message);
    }

    /// <summary>
    /// Returns a cursor offset in pixels for one cursor-update message. It is the stick vector
    /// times the speed-curve factor times the acceleration-curve factor times the base speed,
    /// scaled by screen height over 1080; for example 200 * 1440/1080 ≈ 266.7 on a 1440-line
    /// screen.
    /// </summary>
    private Vector2 ComputeVirtualCursorDelta()
    {
      Vector2 stickInput;
      stickInput.x = this.virtualCursorHorizontalActionID.Value;
      stickInput.y = this.virtualCursorVerticalActionID.Value;
      float scaledBaseSpeed = (float)Screen.height / 1080f * this.cursorBaseSpeed;
      float speedFactor = this.cursorSpeedCurve.Evaluate(stickInput.magnitude);
      float accelerationTime;
      // Acceleration builds only while the speed-curve output, not the raw stick magnitude,
      // reaches the threshold. Otherwise the history is cleared and the acceleration curve is
      // evaluated at 0.
      if (speedFactor >= this.cursorAccelerationThreshold)
      {
        float bufferStartTime = Time.unscaledTime - this.cursorAccelerationBufferDuration;
        // Drops samples older than the buffer duration, so the direction check compares against
        // the oldest sample within that window.
        while (this.virtualCursorInputBuffer.Count > 0 && this.virtualCursorInputBuffer.Peek().UnscaledTime < bufferStartTime)
        {
          this.virtualCursorInputBuffer.Dequeue();
        }
        // Restarts acceleration if there is no recent sample, or if the stick now points more than
        // the angle buffer (15 degrees by default) away from the oldest recent one. Smaller
        // wobbles keep the accumulated time.
        if (this.virtualCursorInputBuffer.Count == 0 || Mathf.Abs(Vector2.SignedAngle(stickInput, this.virtualCursorInputBuffer.Peek().Input)) > this.cursorAccelerationAngleBuffer)
        {
          this.startAcellerationTime = Time.unscaledTime;
        }
        this.virtualCursorInputBuffer.Enqueue(new InputEmulationManager.InputBufferEntry
        {
          Input = stickInput,
          UnscaledTime = Time.unscaledTime
        });
        accelerationTime = Time.unscaledTime - this.startAcellerationTime;
      }
      else
      {
        this.virtualCursorInputBuffer.Clear();
        accelerationTime = 0f;
      }
      float accelerationFactor = this.cursorAccelerationCurve.Evaluate(accelerationTime);
      return stickInput * speedFactor * accelerationFactor * scaledBaseSpeed;
    }

    /// <summary>
    /// Presses keycodeToEmulate when the action's value rises above zero and releases it when the
    /// value returns to zero. Entries are only appended, so registering the same action twice sends
    /// its messages twice.
    /// </summary>
    public void AddKeyCodeEmulationFromAction(StaticString actionName, KeyCode keycodeToEmulate, InputDeviceID inputDeviceType, InteractionID interactionID, Func<bool> precondition = null)
    {
      InputEmulationManager.EmulationKey emulationKey = this.CreateEmulationKey(actionName, (ushort)keycodeToEmulate, inputDeviceType, InputEmulationManager.EmulationMessageTypes.KeyUpAndDown, interactionID);
      this.emulationKeysPerActionName.Add(new InputEmulationManager.ActionNameAndEmulatedKeys
      {
        ActionName = actionName,
        EmulationKeys = new InputEmulationManager.EmulationKey[]
        {
          emulationKey
        },
        EmulationPrecondition = precondition
      });
    }

    /// <summary>
    /// The positive key must stay first and the negative key second, because UpdateInputEmulation
    /// reads them by index.
    /// </summary>
    public void AddPositiveAndNegativeKeyCodeEmulationFromAxis(StaticString actionName, KeyCode positiveKeycodeToEmulate, KeyCode negativeKeycodeToEmulate, InputDeviceID inputDeviceType, InteractionID interactionID, Func<bool> precondition = null)
    {
      InputEmulationManager.EmulationKey positiveEmulationKey = this.CreateEmulationKey(actionName, (ushort)positiveKeycodeToEmulate, inputDeviceType, InputEmulationManager.EmulationMessageTypes.KeyUpAndDown, interactionID);
      InputEmulationManager.EmulationKey negativeEmulationKey = this.CreateEmulationKey(actionName, (ushort)negativeKeycodeToEmulate, inputDeviceType, InputEmulationManager.EmulationMessageTypes.KeyUpAndDown, interactionID);
      this.emulationKeysPerActionName.Add(new InputEmulationManager.ActionNameAndEmulatedKeys
      {
        ActionName = actionName,
        EmulationKeys = new InputEmulationManager.EmulationKey[]
        {
          positiveEmulationKey,
          negativeEmulationKey
        },
        EmulationPrecondition = precondition
      });
    }

    public void AddMouseButtonEmulationFromAction(StaticString actionName, ushort mouseButtonToEmulate, InputDeviceID inputDeviceType, InteractionID interactionID, Func<bool> precondition = null)
    {
      InputEmulationManager.EmulationKey emulationKey = this.CreateEmulationKey(actionName, mouseButtonToEmulate, inputDeviceType, InputEmulationManager.EmulationMessageTypes.MouseButtonUpAndDown, interactionID);
      this.emulationKeysPerActionName.Add(new InputEmulationManager.ActionNameAndEmulatedKeys
      {
        ActionName = actionName,
        EmulationKeys = new InputEmulationManager.EmulationKey[]
        {
          emulationKey
        },
        EmulationPrecondition = precondition
      });
    }

    /// <summary>
    /// An unknown action is logged, yet a key with a default ActionID is still returned and
    /// registered like any other. The log message casts the button to KeyCode even when it is a
    /// mouse button index.
    /// </summary>
    private InputEmulationManager.EmulationKey CreateEmulationKey(StaticString actionEmulation, ushort buttonToSimulate, InputDeviceID inputDeviceType, InputEmulationManager.EmulationMessageTypes messageTypes, InteractionID interactionID)
    {
      ActionID actionID = default(ActionID);
      if (!this.actionMappingService.TryGetAction(actionEmulation, ref actionID))
      {
        Diagnostics.LogError(string.Format("Trying to emulate keycode {0} with invalid action {1}.", (KeyCode)buttonToSimulate, actionEmulation));
      }
      return new InputEmulationManager.EmulationKey
      {
        InteractionID = interactionID,
        ActionID = actionID,
        ActionEmulation = actionEmulation,
        InputDeviceId = inputDeviceType,
        SimulatedButton = buttonToSimulate,
        KeyStates = new bool[3],
        InputFlags = messageTypes
      };
    }

    /// <summary>
    /// Edges are found by comparing with the previous held flag before that flag is overwritten.
    /// Keys are updated whether or not their precondition passes; the precondition gates only the
    /// messages sent afterwards.
    /// </summary>
    private void UpdateInputEmulation()
    {
      for (int i = this.emulationKeysPerActionName.Count, j = 0; j < i; j++)
      {
        InputEmulationManager.ActionNameAndEmulatedKeys actionNameAndEmulatedKeys = this.emulationKeysPerActionName[j];
        // Single key: Down when the value first exceeds 0, Up when it returns to exactly 0.
        if (actionNameAndEmulatedKeys.EmulationKeys.Length == 1)
        {
          InputEmulationManager.EmulationKey emulationKey = actionNameAndEmulatedKeys.EmulationKeys[0];
          emulationKey.KeyStates[1] = (!emulationKey.KeyStates[0] && emulationKey.ActionID.Value > 0f);
          emulationKey.KeyStates[2] = (emulationKey.KeyStates[0] && emulationKey.ActionID.Value == 0f);
          emulationKey.KeyStates[0] = (emulationKey.ActionID.Value > 0f);
        }
        else if (actionNameAndEmulatedKeys.EmulationKeys.Length == 2)
        {
          // Axis pair: both keys share one action; the positive key is held while the value is
          // above 0 and the negative key while it is below 0. Example: 0.7 then -0.4 in
          // consecutive frames gives a positive Up and a negative Down in the same frame.
          InputEmulationManager.EmulationKey positiveEmulationKey = actionNameAndEmulatedKeys.EmulationKeys[0];
          InputEmulationManager.EmulationKey negativeEmulationKey = actionNameAndEmulatedKeys.EmulationKeys[1];
          negativeEmulationKey.KeyStates[1] = (!negativeEmulationKey.KeyStates[0] && negativeEmulationKey.ActionID.Value < 0f);
          negativeEmulationKey.KeyStates[2] = (negativeEmulationKey.KeyStates[0] && negativeEmulationKey.ActionID.Value >= 0f);
          negativeEmulationKey.KeyStates[0] = (negativeEmulationKey.ActionID.Value < 0f);
          positiveEmulationKey.KeyStates[1] = (!positiveEmulationKey.KeyStates[0] && positiveEmulationKey.ActionID.Value > 0f);
          positiveEmulationKey.KeyStates[2] = (positiveEmulationKey.KeyStates[0] && positiveEmulationKey.ActionID.Value <= 0f);
          positiveEmulationKey.KeyStates[0] = (positiveEmulationKey.ActionID.Value > 0f);
        }
      }
      // Messages are sent only after every state for this frame is updated.
      this.EmulationKeyUpdateMessage();
    }

    /// <summary>
    /// Removes every registration, so no further emulated button or key messages are sent.
    /// </summary>
    private void ShutdownEmulationLayer()
    {
      this.emulationKeysPerActionName.Clear();
    }

    /// <summary>
    /// Sends at most one message per key per frame: mouse keys use 33 for down and 34 for up, key
    /// emulations use 17 and 18. A key cannot have both edges in one frame, because Down needs the
    /// previous held flag off and Up needs it on.
    /// </summary>
    private void EmulationKeyUpdateMessage()
    {
      for (int i = this.emulationKeysPerActionName.Count, j = 0; j < i; j++)
      {
        InputEmulationManager.ActionNameAndEmulatedKeys actionNameAndEmulatedKeys = this.emulationKeysPerActionName[j];
        if (actionNameAndEmulatedKeys.EvaluatePrecondition())
        {
          for (int k = actionNameAndEmulatedKeys.EmulationKeys.Length, l = 0; l < k; l++)
          {
            InputEmulationManager.EmulationKey emulationKey = actionNameAndEmulatedKeys.EmulationKeys[l];
            if ((emulationKey.InputFlags & InputEmulationManager.EmulationMessageTypes.Mouse) != (InputEmulationManager.EmulationMessageTypes)0)
            {
              if ((emulationKey.InputFlags & InputEmulationManager.EmulationMessageTypes.KeyDown) != (InputEmulationManager.EmulationMessageTypes)0 && emulationKey.KeyStates[1])
              {
                this.PushEmulatedButtonMessage(33, emulationKey.SimulatedButton, emulationKey.InputDeviceId, emulationKey.InteractionID);
              }
              else if ((emulationKey.InputFlags & InputEmulationManager.EmulationMessageTypes.KeyUp) != (InputEmulationManager.EmulationMessageTypes)0 && emulationKey.KeyStates[2])
              {
                this.PushEmulatedButtonMessage(34, emulationKey.SimulatedButton, emulationKey.InputDeviceId, emulationKey.InteractionID);
              }
            }
            else if ((emulationKey.InputFlags & InputEmulationManager.EmulationMessageTypes.KeyDown) != (InputEmulationManager.EmulationMessageTypes)0 && emulationKey.KeyStates[1])
            {
              this.PushEmulatedButtonMessage(17, emulationKey.SimulatedButton, emulationKey.InputDeviceId, emulationKey.InteractionID);
            }
            else if ((emulationKey.InputFlags & InputEmulationManager.EmulationMessageTypes.KeyUp) != (InputEmulationManager.EmulationMessageTypes)0 && emulationKey.KeyStates[2])
            {
              this.PushEmulatedButtonMessage(18, emulationKey.SimulatedButton, emulationKey.InputDeviceId, emulationKey.InteractionID);
            }
          }
        }
      }
    }

    /// <summary>
    /// The button goes in the first 16-bit slot and the device in the fourth, with the middle two
    /// set to zero.
    /// </summary>
    private void PushEmulatedButtonMessage(ushort id, ushort button, InputDeviceID deviceId, InteractionID sourceInteraction)
    {
      Message message = default(Message);
      message.ID = id;
      message.Parameter.UInt16_0 = button;
      message.Parameter.UInt16_1 = 0;
      message.Parameter.UInt16_2 = 0;
      message.Parameter.UInt16_3 = (ushort)deviceId;
      sourceInteraction.SendMessage(message);
    }

    /// <summary>
    /// Order matters: gamepad emulation and the emulation subscription are removed through
    /// interactionService before the service references are cleared.
    /// </summary>
    public override IEnumerator DoShutdown()
    {
      this.StopGamepadEmulation();
      this.ShutdownEmulationLayer();
      this.inputEmulationInteractionID = this.interactionService.Unsubscribe(this.inputEmulationInteractionID);
      this.keyboardService = null;
      this.actionMappingService = null;
      this.inputVirtualisationService = null;
      this.interactionService = null;
      this.detectInputService = null;
      this.mouseCursorService = null;
      this.inputFilterService = null;
      yield return base.DoShutdown();
      yield break;
    }

    /// <summary>
    /// Emulation registration and cursor centring happen only when the platform bit matches. The
    /// gamepad filter is created whenever the filter service is bound, one priority above the
    /// configured value; otherwise its handle stays -1.
    /// </summary>
    protected override void OnManagerStarted(EventArgs e)
    {
      base.OnManagerStarted(e);
      if ((InputEmulationManager.CurrentPlatform & this.supportedPlatforms) != (InputEmulationManager.PlatformSupport)0)
      {
        this.InitGamepadEmulation();
        this.CenterVirtualCursor();
      }
      if (this.inputFilterService != null)
      {
        this.gamepadFilterHandle = this.inputFilterService.CreateFilter(InputFilterDeviceMask.Gamepad, this.inputFilterGroup, (ushort)((int)this.inputFilterPrority + 1), true);
      }
    }

    /// <summary>
    /// Waits for each required service in turn, then subscribes the cursor-update handler and
    /// publishes this manager as IInputEmulationService last. The keyboard service is looked up
    /// without waiting and may stay null, which Update guards against.
    /// </summary>
    protected override IEnumerator DoBindServices()
    {
      yield return base.DoBindServices();
      base.SetLastError(0L, "Waiting for service dependencies...");
      yield return Services.DoWaitForBindService<IActionMappingService>(delegate(IActionMappingService service)
      {
        this.actionMappingService = service;
      });
      yield return Services.DoWaitForBindService<IInputVirtualisationService>(delegate(IInputVirtualisationService service)
      {
        this.inputVirtualisationService = service;
      });
      yield return Services.DoWaitForBindService<IInteractionService>(delegate(IInteractionService service)
      {
        this.interactionService = service;
      });
      yield return Services.DoWaitForBindService<IDetectInputTypeService>(delegate(IDetectInputTypeService service)
      {
        this.detectInputService = service;
      });
      yield return Services.DoWaitForBindService<IMouseCursorService>(delegate(IMouseCursorService service)
      {
        this.mouseCursorService = service;
      });
      yield return Services.DoWaitForBindService<IInputFilterService>(delegate(IInputFilterService service)
      {
        this.inputFilterService = service;
      });
      this.keyboardService = Services.GetService<IKeyboardService>();
      this.inputEmulationInteractionID = this.interactionService.Subscribe("InputEmulation", new InteractionManager.Callback(this.InputEmulationMessageHandler), this.inputEmulationGroup, this.inputEmulationPrority);
      Services.AddService<IInputEmulationService>(this);
      yield break;
    }

    /// <summary>
    /// Action edges are processed before scroll and zoom each frame.
    /// </summary>
    private void Update()
    {
      this.UpdateInputEmulation();
      this.UpdateGamepadEmulation();
      bool hasAcquiredKeyboard = this.keyboardService?.HasAcquiredKeyboard() ?? false;
      if (this.isAcquiringKeyboard != hasAcquiredKeyboard)
      {
        this.isAcquiringKeyboard = hasAcquiredKeyboard;
      }
    }

    /// <summary>
    /// Runs on every message from the emulation subscription but only changes ID 40. For
    /// gamepad-like input types it moves the virtual cursor and writes it into the message; for
    /// every type it then reads the message position back, so real mouse moves also reset the
    /// virtual cursor.
    /// </summary>
    private InteractionResponse InputEmulationMessageHandler(ref Message message)
    {
      if (message.ID != 40)
      {
        return InteractionResponse.Continue;
      }
      switch (this.detectInputService.GetLastInputType())
      {
        case InputType.Gamepad:
        case InputType.Stream:
        case InputType.CustomSchema:
        case InputType.Any:
          {
            Vector2 cursorDelta = this.ComputeVirtualCursorDelta();
            // The Epsilon test means any nonzero offset moves the cursor. The position is clamped
            // inside the margin, e.g. x in [16, 1904] on a 1920-wide screen, and y subtracts so
            // that stick up moves toward smaller y.
            if (cursorDelta.sqrMagnitude > 1.401298E-45f)
            {
              this.virtualCursorPosition.x = Mathf.Clamp(this.virtualCursorPosition.x + cursorDelta.x, (float)this.cursorScreenMarginPixel, (float)(Screen.width - this.cursorScreenMarginPixel));
              this.virtualCursorPosition.y = Mathf.Clamp(this.virtualCursorPosition.y - cursorDelta.y, (float)this.cursorScreenMarginPixel, (float)(Screen.height - this.cursorScreenMarginPixel));
            }
            // Coordinates are truncated to whole pixels; the value 3 in the fourth slot is the
            // device tag that PostUIMessageHandler also checks on wheel messages.
            message.Parameter.UInt16_0 = (ushort)this.virtualCursorPosition.x;
            message.Parameter.UInt16_1 = (ushort)this.virtualCursorPosition.y;
            message.Parameter.UInt16_2 = 0;
            message.Parameter.UInt16_3 = 3;
            break;
          }
      }
      this.virtualCursorPosition.x = (float)message.Parameter.UInt16_0;
      this.virtualCursorPosition.y = (float)message.Parameter.UInt16_1;
      IInputVirtualisationService inputVirtualisationService = this.inputVirtualisationService;
      if (inputVirtualisationService != null)
      {
        inputVirtualisationService.SetVirtualMousePosition(this.virtualCursorPosition);
      }
      return InteractionResponse.Continue;
    }

    /// <summary>
    /// Platforms on which gamepad emulation starts; tested against CurrentPlatform.
    /// </summary>
    [Header("Gamepad Emulation")]
    [SerializeField]
    private InputEmulationManager.PlatformSupport supportedPlatforms = InputEmulationManager.PlatformSupport.Stadia;

    /// <summary>
    /// Pixels kept free at each screen edge when the virtual cursor is clamped.
    /// </summary>
    [SerializeField]
    private int cursorScreenMarginPixel = 16;

    /// <summary>
    /// Maps stick magnitude to a speed factor; this output is also what gets compared with
    /// cursorAccelerationThreshold.
    /// </summary>
    [SerializeField]
    private AnimationCurve cursorSpeedCurve;

    /// <summary>
    /// Maps seconds of sustained hard push to an acceleration multiplier, evaluated at 0 when not
    /// accelerating.
    /// </summary>
    [SerializeField]
    private AnimationCurve cursorAccelerationCurve;

    /// <summary>
    /// Cursor speed on a 1080-line screen, scaled by Screen.height / 1080.
    /// </summary>
    [SerializeField]
    private float cursorBaseSpeed = 200f;

    [SerializeField]
    private float cursorAccelerationThreshold = 1f;

    /// <summary>
    /// Degrees the stick may drift from its oldest recent direction before acceleration restarts.
    /// </summary>
    [SerializeField]
    [Range(0f, 90f)]
    private float cursorAccelerationAngleBuffer = 15f;

    /// <summary>
    /// Seconds of stick history kept for the direction check.
    /// </summary>
    [SerializeField]
    [Range(0f, 5f)]
    private float cursorAccelerationBufferDuration = 1f;

    /// <summary>
    /// Wheel steps per second added to zoomAccumulator at full strength.
    /// </summary>
    [SerializeField]
    private float zoomSpeed = 5f;

    /// <summary>
    /// Axis actions looked up by name in InitGamepadEmulation; a UID of 0 is treated as not found
    /// where it is checked.
    /// </summary>
    private ActionID virtualCursorHorizontalActionID;

    private ActionID virtualCursorVerticalActionID;

    private ActionID verticalActionScroll;

    private ActionID horizontalActionScroll;

    private ActionID actionPanFrontAndBackAxis;

    private ActionID actionPanRightAndLeftAxis;

    private ActionID actionZoomInAxis;

    private ActionID actionZoomOutAxis;

    /// <summary>
    /// Subscription whose handler runs after the UI; replaced with Unsubscribe's result on
    /// shutdown.
    /// </summary>
    private InteractionID postUIInteractionID;

    private ActionSubscriptionID actionLeftMouseDown;

    private ActionSubscriptionID actionLeftMouseUp;

    private ActionSubscriptionID actionRightMouseDownUI;

    private ActionSubscriptionID actionRightMouseUpUI;

    private ActionSubscriptionID actionRightMouseDownGame;

    private ActionSubscriptionID actionRightMouseUpGame;

    private ActionSubscriptionID actionCenterMouse;

    private ActionSubscriptionID actionZoomInButton;

    private ActionSubscriptionID actionZoomOutButton;

    /// <summary>
    /// Virtual cursor in screen pixels; set by snapping, by stick movement and by reading back each
    /// cursor-update message.
    /// </summary>
    private Vector2 virtualCursorPosition = Vector2.zero;

    /// <summary>
    /// Unscaled time at which the current acceleration run began.
    /// </summary>
    private float startAcellerationTime;

    /// <summary>
    /// Set when the UI caught an emulated scroll; PostUIMessageHandler clears it.
    /// </summary>
    private bool blockNextMouseUpdateMessage;

    private bool zoomingIn;

    private bool zoomingOut;

    /// <summary>
    /// Fractional wheel steps; whole steps are sent and the remainder is kept with its sign.
    /// </summary>
    private float zoomAccumulator;

    private IKeyboardService keyboardService;

    private IActionMappingService actionMappingService;

    private IInputVirtualisationService inputVirtualisationService;

    private IInteractionService interactionService;

    private IDetectInputTypeService detectInputService;

    private IMouseCursorService mouseCursorService;

    private IInputFilterService inputFilterService;

    /// <summary>
    /// Recent stick samples, oldest first, covering cursorAccelerationBufferDuration.
    /// </summary>
    private Queue<InputEmulationManager.InputBufferEntry> virtualCursorInputBuffer = new Queue<InputEmulationManager.InputBufferEntry>();

    private List<InputEmulationManager.EmulationKey> emulationKeys = new List<InputEmulationManager.EmulationKey>();

    /// <summary>
    /// Registrations in insertion order; both per-frame passes walk the list by index.
    /// </summary>
    private List<InputEmulationManager.ActionNameAndEmulatedKeys> emulationKeysPerActionName = new List<InputEmulationManager.ActionNameAndEmulatedKeys>();

    /// <summary>
    /// Group and priority for the emulation subscription made in DoBindServices.
    /// </summary>
    [Header("Input Emulation")]
    [SerializeField]
    private ushort inputEmulationGroup = 20;

    [SerializeField]
    private ushort inputEmulationPrority = 1;

    /// <summary>
    /// Stays -1 until OnManagerStarted creates the gamepad filter.
    /// </summary>
    private int gamepadFilterHandle = -1;

    /// <summary>
    /// Filter group; the filter's priority is inputFilterPrority + 1.
    /// </summary>
    [Header("Input Filter")]
    [SerializeField]
    private ushort inputFilterGroup = 13;

    [SerializeField]
    private ushort inputFilterPrority = 2;

    /// <summary>
    /// Main emulation subscription; every emulation key stores it, and on shutdown it is replaced
    /// with Unsubscribe's result.
    /// </summary>
    private InteractionID inputEmulationInteractionID;

    private bool isAcquiringKeyboard;
  }
}
