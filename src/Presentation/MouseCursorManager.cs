/*
 * Extends the framework cursor manager with a software-drawn cursor for gamepad play, and decides
 * each frame whether the OS cursor, the drawn cursor or neither is shown. Services bind
 * asynchronously, so every use tolerates them being null. Update computes visibility from the
 * overlay keyboard, error windows, loading screen and last input type. OnGUI applies that state to
 * the OS cursor and draws the last texture passed to SetCursor at the mouse position.
 * Loading-screen visibility arrives through a static event subscribed on start and removed at
 * shutdown.
 */
#nullable disable
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  public class MouseCursorManager : global::Cyrotor.Framework.Presentation.MouseCursorManager
  {
    /// <summary>
    /// Decides when the drawn cursor replaces the OS cursor; by default, only while the latest
    /// input came from a gamepad.
    /// </summary>
    [SerializeField]
    private MouseCursorManager.VirtualCursorDisplayMode virtualCursorDisplayMode = MouseCursorManager.VirtualCursorDisplayMode.DisplayOnGamepadInput;
    /// <summary>
    /// When enabled, the drawn cursor scales with screen height relative to 1080 pixels.
    /// </summary>
    [Header("Virtual Cursor")]
    [SerializeField]
    private bool enableVirtualCursorScaling;
    [SerializeField]
    [Tooltip("Force enables the OS cursor")]
    private bool virtualCursorDebugDisplay;
    private IKeyboardService keyboardService;
    private IDetectInputTypeService detectInputService;
    private IInputService inputService;
    private Texture2D virtualCursorTexture;
    private Vector2 virtualCursorSize;
    private Vector2 virtualCursorHotspot;
    private bool hideCursor;
    private bool renderVirtualCursor;
    private bool isShowingOverlayKeyboard;
    private bool isShowingErrorWindow;
    private bool isShowingLoadingScreen;
    private Vector2 cursorRenderPosition;

    /// <summary>
    /// False until the input-type service is bound; after that, true for any of the four controller
    /// input types.
    /// </summary>
    private bool HasGamepadInput
    {
      get
      {
        if (this.detectInputService == null)
          return false;
        switch (this.detectInputService.GetLastInputType())
        {
          case InputType.PlayStation:
          case InputType.Steam:
          case InputType.Xbox:
          case InputType.Gamepad:
            return true;
          default:
            return false;
        }
      }
    }

    public override IEnumerator DoShutdown()
    {
      // Unsubscribes from the static loading-screen event so the event no longer references this
      // manager.
      yield return (object) base.DoShutdown();
      global::Cyrotor.Mercury.LoadingScreen.VisibilityChanged -= new System.Action<bool>(this.LoadingScreen_VisibilityChanged);
      this.keyboardService = (IKeyboardService) null;
      this.detectInputService = (IDetectInputTypeService) null;
      this.inputService = (IInputService) null;
    }

    protected override IEnumerator DoBindServices()
    {
      yield return (object) base.DoBindServices();
      this.SetLastError(0L, "Waiting for service dependencies...");
      // Waits for these two services before continuing. The keyboard service is looked up only
      // once and may stay null, which Update handles.
      yield return (object) Services.DoWaitForBindService<IDetectInputTypeService>((System.Action<IDetectInputTypeService>) (service => this.detectInputService = service));
      yield return (object) Services.DoWaitForBindService<IInputService>((System.Action<IInputService>) (service => this.inputService = service));
      this.keyboardService = Services.GetService<IKeyboardService>();
    }

    protected override void OnManagerStarted(EventArgs e)
    {
      base.OnManagerStarted(e);
      global::UnityEngine.Cursor.visible = true;
      // Removing before adding keeps a single subscription even if the manager is started more
      // than once.
      global::Cyrotor.Mercury.LoadingScreen.VisibilityChanged -= new System.Action<bool>(this.LoadingScreen_VisibilityChanged);
      global::Cyrotor.Mercury.LoadingScreen.VisibilityChanged += new System.Action<bool>(this.LoadingScreen_VisibilityChanged);
    }

    protected override void Update()
    {
      base.Update();
      this.isShowingOverlayKeyboard = this.keyboardService?.HasAcquiredKeyboard() ?? false;
      this.isShowingErrorWindow = ErrorWindow.Count > 0;
      this.renderVirtualCursor = this.virtualCursorDisplayMode == MouseCursorManager.VirtualCursorDisplayMode.AlwaysDisplay || this.virtualCursorDisplayMode == MouseCursorManager.VirtualCursorDisplayMode.DisplayOnGamepadInput && this.HasGamepadInput;
      this.cursorRenderPosition = this.inputService?.MousePosition ?? Vector2.zero;
      // Hidden while the overlay keyboard is up, or while the loading screen shows with the drawn
      // cursor active; an open error window overrides both.
      this.hideCursor = false;
      this.hideCursor |= this.isShowingOverlayKeyboard;
      this.hideCursor |= this.isShowingLoadingScreen && this.renderVirtualCursor;
      this.hideCursor &= !this.isShowingErrorWindow;
    }

    protected override void SetCursor(Texture2D texture, Vector2 hotspot)
    {
      this.virtualCursorTexture = texture;
      // Size and hotspot are kept so OnGUI can draw the same texture.
      this.virtualCursorSize = new Vector2((float) texture.width, (float) texture.height);
      this.virtualCursorHotspot = hotspot;
      base.SetCursor(texture, hotspot);
    }

    private void LoadingScreen_VisibilityChanged(bool visible)
    {
      // Also adds or removes the loading-screen key on the base manager.
      this.isShowingLoadingScreen = visible;
      if (visible)
        this.AddKey(MouseCursor.Keys.LoadingScreen);
      else
        this.RemoveKey(MouseCursor.Keys.LoadingScreen);
    }

    private void OnGUI()
    {
      // The OS cursor is visible only when nothing hides it and the drawn cursor is off.
      global::UnityEngine.Cursor.visible = !this.hideCursor && !this.renderVirtualCursor;
      if (this.hideCursor || !this.renderVirtualCursor)
        return;
      // Flips y from the bottom-up mouse coordinates into the top-down IMGUI space.
      Vector2 screenPosition = new Vector2(this.cursorRenderPosition.x, (float) Screen.height - this.cursorRenderPosition.y);
      // At 720 pixels high the scale is 0.667, so a 32-pixel texture draws about 21 pixels wide;
      // the hotspot is scaled too, so it stays under the pointer.
      float cursorScale = this.enableVirtualCursorScaling ? (float) Screen.height / 1080f : 1f;
      GUI.DrawTexture(new Rect(screenPosition - this.virtualCursorHotspot * cursorScale, this.virtualCursorSize * cursorScale), (Texture) this.virtualCursorTexture);
    }

    /// <summary>
    /// NeverDisplay keeps the OS cursor; AlwaysDisplay draws the texture whatever the input type.
    /// </summary>
    public enum VirtualCursorDisplayMode
    {
      NeverDisplay,
      DisplayOnGamepadInput,
      AlwaysDisplay,
    }
  }
}
