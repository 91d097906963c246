using Cyrotor;
using static Cyrotor.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Interactions;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Input;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Wwise.Audio;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationCameraMover : AbstractMercuryCameraMover
    {
        private const ushort JoystickControllerID = 3;

        [Flags]
        public enum OptionsEnum
        {
            AutoRegisterActionMaps = 0x01,
            DisableFocusKey = 0x02,
            DisableMiddleMouseGrab = 0x04
        }

        [SerializeField]
        private OptionsEnum options;

        public float FocusDampingDuration
        {
            get { return this.DampingProfiles[this.DampingProfileIndex].FocusDampingDuration; }
        }

        public float ZoomDampingDuration
        {
            get { return this.DampingProfiles[this.DampingProfileIndex].ScrollWheelAbscissaDampingDuration; }
        }

        private IActionMappingService actionMappingService;

        private IInteractionService interactionService;

        private IInputService inputService;

        private InteractionID interactionID;

        private ActionID actionGrab;

        private ActionID actionFocus;

        private ActionID actionResetRotation;

        private ActionID actionPanFrontAndBackAxis;

        private ActionID actionPanRightAndLeftAxis;

        private ActionID actionUpAndDownAxis;

        private ActionID actionRotateRightAndLeftAxis;

        private bool allowRotation;

        private bool allowFocus;

        private bool mouseCovered;

        private bool mouseGrab;

        private static Vector4 forward = (Vector4)Vector3.forward;

        private static Vector4 right = (Vector4)Vector3.right;

        private static Vector4 up = (Vector4)Vector3.up;

        private static Vector4 rotation = new Vector4(0f, 0f, 0f, 1f);

        private Vector3 mousePosition;

        private int mouseScrollCount;

        private IWindowsService windowsService;

        private IUIService uiService;

        private IGameplaySettingsService gameplaySettingsService;

        public bool IsAnyInputAction()
        {
            return ((false
                   || (this.allowRotation && this.actionResetRotation.Value > 0.01f)
                   || (this.allowFocus && this.actionFocus.Value > 0.01f)
                   || this.mouseGrab
                   || this.actionGrab.Value > 0.01f
                   || this.GetBaseKeyboardAndControllerMove().sqrMagnitude > 0.01f
                   || this.mouseScrollCount != 0));
        }

        /// <summary>
        /// Retrieve services and init local action ids
        /// </summary>
        internal void RegisterActionMaps()
        {
            if (this.inputService == null)
            {
                this.inputService = Cyrotor.Framework.Services.GetService<IInputService>();
            }
            if (this.interactionService == null)
            {
                this.interactionService = Cyrotor.Framework.Services.GetService<IInteractionService>();
                // Priorities 500/1000 decide where this handler sits among other interaction
                // subscribers. It always returns Continue, so other subscribers still see every
                // message.
                this.interactionID = this.interactionService.Subscribe("Presentation.CameraMover", this.MessageHandler, (ushort)500, (ushort)1000);
            }
            if (this.actionMappingService == null)
            {
                this.actionMappingService = Cyrotor.Framework.Services.GetService<IActionMappingService>();
                // The internal focus map is activated only when focus is allowed, and
                // unregistering deactivates both maps either way.
                this.actionMappingService.Activate("Presentation.Camera", (ushort)200, (ushort)1000);

                this.TryGetActionAndReport("Presentation.Camera.CameraGrab", out this.actionGrab);
                this.TryGetActionAndReport("Presentation.Camera.CameraPanFrontAndBackAxis", out this.actionPanFrontAndBackAxis);
                this.TryGetActionAndReport("Presentation.Camera.CameraPanRightAndLeftAxis", out this.actionPanRightAndLeftAxis);
                this.TryGetActionAndReport("Presentation.Camera.CameraUpAndDownAxis", out this.actionUpAndDownAxis);

                // Rotation is always allowed once maps are registered. The flag still guards every
                // rotation read.
                this.allowRotation = true;
                this.allowFocus = false;

                // The focus key is wired only below the advanced accessibility level and when the
                // option does not disable it. Otherwise actionFocus stays default and
                // GetActionFocus returns false.
                if (Framework.Application.Version.Accessibility < Cyrotor.Framework.Accessibility.Public && (this.options & OptionsEnum.DisableFocusKey) == 0)
                {
                    this.allowFocus = true;
                    this.actionMappingService.Activate("Presentation.Camera.Internal", (ushort)201, (ushort)1001);
                    this.TryGetActionAndReport("Presentation.Camera.Internal.CameraFocus", out this.actionFocus);
                }
                this.TryGetActionAndReport("Presentation.Camera.CameraResetRotation", out this.actionResetRotation);
                this.TryGetActionAndReport("Presentation.Camera.CameraRotateRightAndLeftAxis", out this.actionRotateRightAndLeftAxis);
            }
        }

        internal void UnregisterActionMaps()
        {
            // The input service is dropped unconditionally. The other two are cleared only when
            // still alive, so a later RegisterActionMaps may keep a stale reference to a destroyed
            // one.
            this.inputService = null;
            // The services may be Unity objects. The implicit bool check treats a destroyed object
            // as null, so nothing is called on it during teardown.
            var dependencyAsRef = this.actionMappingService as UnityEngine.Object;
            if (this.actionMappingService != null && dependencyAsRef)
            {
                this.actionMappingService.Deactivate("Presentation.Camera");
                this.actionMappingService.Deactivate("Presentation.Camera.Internal");
                this.actionMappingService = null;
            }
            var asRef = this.interactionService as UnityEngine.Object;
            if (this.interactionService != null && asRef)
            {
                this.interactionService.Unsubscribe(this.interactionID);
                this.interactionService = null;
            }
        }

        internal override void StartCameraSequencePan(Vector3 startCameraPosition, Vector3 endCameraPosition, float duration, float dampingDuration)
        {
            this.cameraSequenceTranslationToDoDampingTime = dampingDuration;
            this.cameraSequenceTranslationToDoTimeRemaining = duration;
            this.cameraSequenceTranslationToDo = endCameraPosition - startCameraPosition;
            this.cameraSequenceTranslationToDoVelocity = Vector3.zero;
            // Maximum speed that lets a trapezoid-like profile cover the distance in the given
            // time once damping takes half its duration, e.g. 10 units over 2 s with 1 s damping
            // gives 10 / 1.5 ≈ 6.67 units/s. Duration equal to half the damping duration divides
            // by zero.
            this.cameraSequenceTranslationToDoMaxVelocity = this.cameraSequenceTranslationToDo.magnitude / (duration - dampingDuration / 2.0f);
        }

        protected override bool ResolveDependencies()
        {
            var result = base.ResolveDependencies();

            this.windowsService = this.windowsService ?? Framework.Services.GetService<IWindowsService>();
            this.uiService = this.uiService ?? Framework.Services.GetService<IUIService>();
            this.gameplaySettingsService = this.gameplaySettingsService ?? Framework.Services.GetService<IGameplaySettingsService>();

            var autoRegister = true;
            if ((this.options & OptionsEnum.AutoRegisterActionMaps) != 0)
            {
                var inputService = Framework.Services.GetService<IInputService>();
                var interactionService = Framework.Services.GetService<IInteractionService>();
                var actionMappingService = Framework.Services.GetService<IActionMappingService>();

                // With auto-registration on, dependencies count as resolved only once all three
                // input services exist, so Load can register the maps without a null service.
                autoRegister = (inputService != null && interactionService != null && actionMappingService != null);
            }

            return (result &&
                this.windowsService != null &&
                this.uiService != null &&
                this.gameplaySettingsService != null &&
                autoRegister);
        }

        protected override void UpdateCamera(float dt)
        {
            // Panning is recomputed every frame from window and sequence state. It stays off while
            // the game is paused, the help layer or a full-screen window is open, or a camera
            // sequence runs.
            this.enablePanning = !this.windowsService.IsGamePaused && !this.windowsService.IsHelpLayerScreenOpened && !this.windowsService.AnyInGameFullScreenOpened && !this.uiService.IsCameraSequenceRunning;
            this.edgePanningRate = this.gameplaySettingsService.EdgePanningRate;
            this.keyboardPanningRate.x = this.gameplaySettingsService.CameraHorizontalSpeed;
            this.keyboardPanningRate.y = this.gameplaySettingsService.CameraVerticalSpeed;

            // On the Epic Games Store the store overlay also blocks panning. A missing or
            // destroyed client leaves panning as set above.
            if (Framework.Application.DigitalPlatform == DigitalPlatform.EGS)
            {
                var digitalDistributionService = Framework.Services.GetService<IDigitalDistributionService>() as EGS.DigitalDistribution.EGSDigitalDistributionClient;
                if (digitalDistributionService != (UnityEngine.Object)null)
                {
                    this.enablePanning &= !digitalDistributionService.IsOverlayVisible;
                }
            }

            base.UpdateCamera(dt);
        }

        protected override Vector3 GetMousePosition()
        {
            return this.mousePosition;
        }

        protected override void LateUpdateBinding()
        {
            // The wheel count lasts only one frame: it is read during the update, then reset here
            // after.
            this.mouseScrollCount = 0;
        }

        protected override bool GetActionMouseGrabbing()
        {
            return this.mouseGrab || this.actionGrab.Value > 0.0f;
        }

        protected override float GetMouseScrollValue()
        {
            return this.mouseScrollCount;
        }

        protected override bool GetResetRotation()
        {
            if (!this.allowRotation)
                return false;
            return this.actionResetRotation.Value > 0.0f;
        }

        protected override bool GetActionFocus()
        {
            if (!this.allowFocus)
                return false;

            return this.actionFocus.Value > 0.0f;
        }

        protected override Vector4 GetBaseKeyboardAndControllerMove()
        {
            var move = new Vector4();
            move += (PresentationCameraMover.forward * this.actionPanFrontAndBackAxis.Value);
            move += (PresentationCameraMover.right   * this.actionPanRightAndLeftAxis.Value);
            move += (PresentationCameraMover.up      * this.actionUpAndDownAxis.Value);
            if (this.allowRotation)
                move += (PresentationCameraMover.rotation * this.actionRotateRightAndLeftAxis.Value);
            // Touch pinch speed is fed into the vertical axis, so pinching zooms the same way as
            // the up/down action.
            move += (PresentationCameraMover.up * InteractionDevice_LeanTouchDrivenMouse.PinchScaleVelocity);

            return move;
        }

        protected override void Load()
        {
            // The start position is the horizontal center, one third up the screen, until the
            // first CursorMoved message arrives.
            mousePosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 3f, 0f);
            base.Load();

            if ((this.options & OptionsEnum.AutoRegisterActionMaps) != 0)
            {
                this.RegisterActionMaps();
            }
        }

        protected override void Unload()
        {
            if ((this.options & OptionsEnum.AutoRegisterActionMaps) != 0)
            {
                this.UnregisterActionMaps();
            }
            base.Unload();
        }

        private void TryGetActionAndReport(string key, out ActionID actionID)
        {
            if (!this.actionMappingService.TryGetAction(new StaticString(key), out actionID))
            {
                Diagnostics.LogError("In " + this.name + ", unable to find ActionId " + key);
            }
        }

        private InteractionResponse MessageHandler(ref Message message)
        {
            // With middle grab disabled, an invalid button value that no real press matches leaves
            // only the left button able to grab.
            var mouseButton = (this.options & OptionsEnum.DisableMiddleMouseGrab) != 0 ? ((MouseButton)(-1)) : MouseButton.Middle;
            switch (message.ID)
            {
                case InputMessage.CursorMoved:
                    // Coordinates arrive as unsigned 16-bit values. Casting them back to Int16
                    // restores negatives when the cursor is left of or below the window.
                    this.mousePosition.x = (Int16)message.Parameter.UInt16_0;
                    this.mousePosition.y = (Int16)message.Parameter.UInt16_1;
                    // Bit 0x10 of the fourth parameter marks the cursor as being over UI. A press
                    // while covered does not start a grab, while a release always may end one.
                    mouseCovered = (message.Parameter.UInt16_3 & 0x10) > 0;
                    break;
        case InputMessage.MouseDown:
                    if (mouseCovered) { break; }

                    var mouseDownButton = (MouseButton)message.Parameter.UInt16_0;
                    // Messages whose fourth parameter equals 3 are ignored for both press and
                    // release.
                    if (message.Parameter.UInt16_3 == 3 || (mouseDownButton != MouseButton.Left && mouseDownButton != mouseButton))
                        break;
                    this.mouseGrab = true;
                    break;

                case InputMessage.MouseUp:
                    var mouseUpButton = (MouseButton)message.Parameter.UInt16_0;
                    if (message.Parameter.UInt16_3 == 3 || (mouseUpButton != MouseButton.Left && mouseUpButton != mouseButton))
                        break;
                    this.mouseGrab = false;
                    break;

                case InputMessage.MouseWheel:
                    // Scrolling counts only while the cursor is inside the screen bounds.
                    bool isInGameWindow = this.inputService.MousePosition.x >= 0.0f && this.inputService.MousePosition.x <= UnityEngine.Screen.width && this.inputService.MousePosition.y >= 0.0f && this.inputService.MousePosition.y <= UnityEngine.Screen.height;
                    bool isMouseOverUI = (message.Parameter.UInt16_3 & 0x10) > 0;
                    if(isInGameWindow && !isMouseOverUI)
                        this.mouseScrollCount = (Int16)message.Parameter.UInt16_1 / 1000;
                    break;
            }
            return InteractionResponse.Continue;
        }
    }
}
