/*
 * Hosts an embedded web browser inside a modal UI window and serves as the browser's input source.
 * The static OpenAddress stores a start address and a closing address, then shows the window. The
 * browser component is created in PostLoad, or retried when the window begins showing. Once ready,
 * it sizes its texture to the image and opens the stored address. Keys arrive through
 * CatchInputEvent and OnGUI and are buffered in KeyEvents until the browser polls the IBrowserUI
 * members; mouse state is read from the input service on each poll. Loading a page whose address
 * equals the closing address hides the window.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Extensions;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using Application = Cyrotor.Framework.Application;
using Object = UnityEngine.Object;

namespace Cyrotor.Mercury.UI
{
    public class BrowserModalWindow : UIWindow, IBrowserUI, IUIResolutionDependent
    {
        /// <summary>
        /// Cursor, input settings and key buffer are created together in InstantiateBrowser and
        /// exposed through the IBrowserUI properties; they stay null until the first browser is
        /// created.
        /// </summary>
        private BrowserCursor browserCursor;
        private BrowserInputSettings browserInputSettings;
        private KeyEvents keyEvents;
        [SerializeField]
        private UIButton previousButton;
        [SerializeField]
        private UIButton nextButton;
        [SerializeField]
        private UIButton homeButton;
        [SerializeField]
        private SquircleButton closeButton;
        [SerializeField]
        private UILabel urlLabel;
        [SerializeField]
        private UIImage webRendererImage;
        /// <summary>
        /// Handle of the browser texture registered with the rendering manager; Guid.Null means
        /// nothing is registered, which OnResolutionChanged checks before unregistering.
        /// </summary>
        private Guid browserTextureGuid = Guid.Null;
        /// <summary>
        /// Address to open once the browser is ready; reset to empty when the window finishes
        /// hiding.
        /// </summary>
        private string currentURL;
        /// <summary>
        /// When a loaded page reports exactly this address, Browser_OnLoad hides the window.
        /// </summary>
        private string closingURL;
        private Browser browser;
        private IInputService inputService;
        private UIView view;
        private IEncyclopediaService encyclopediaService;

        bool IBrowserUI.MouseHasFocus
        {
            get
            {
                // True only while the UI mouse position lies inside the image's global rectangle;
                // with no image there is no focus.
                if (this.webRendererImage == null)
                    return false;
                return this.webRendererImage.UITransform.GlobalRect.Contains(this.VirtualMousePosition);
            }
        }

        Vector2 IBrowserUI.MousePosition
        {
            get
            {
                // Converts the mouse position to coordinates relative to the image's size, with y
                // counted from the opposite edge: an image at (100, 50) sized 400 by 200 with the
                // mouse at (300, 100) gives an offset of (200, 50), so the result is (0.5, 0.75).
                Vector2 cursorOffset = this.VirtualMousePosition - this.webRendererImage.UITransform.GlobalPosition.xy();
                return new Vector2(cursorOffset.x / this.webRendererImage.UITransform.Width,
                    (this.webRendererImage.UITransform.Height - cursorOffset.y) /
                    this.webRendererImage.UITransform.Height);
            }
        }

        ZenFulcrum.EmbeddedBrowser.MouseButton IBrowserUI.MouseButtons
        {
            get
            {
                // Builds a flag set from the input service; with left and middle held the result
                // is Left | Middle, and without an input service nothing counts as pressed.
                ZenFulcrum.EmbeddedBrowser.MouseButton mouseButton = ZenFulcrum.EmbeddedBrowser.MouseButton.None;
                if (this.inputService == null)
                    return mouseButton;
                if (this.inputService.GetMouseButton(Cyrotor.Framework.Input.MouseButton.LeftButton))
                    mouseButton |= ZenFulcrum.EmbeddedBrowser.MouseButton.Left;
                if (this.inputService.GetMouseButton(Cyrotor.Framework.Input.MouseButton.MiddleButton))
                    mouseButton |= ZenFulcrum.EmbeddedBrowser.MouseButton.Middle;
                return mouseButton;
            }
        }

        Vector2 IBrowserUI.MouseScroll
        {
            get
            {
                // Scroll comes straight from Unity's input, not from the input service.
                return UnityEngine.Input.mouseScrollDelta;
            }
        }

        bool IBrowserUI.KeyboardHasFocus
        {
            get
            {
                // Keyboard focus is claimed unconditionally, so buffered key events are always
                // offered to the browser.
                return true;
            }
        }

        List<Event> IBrowserUI.KeyEvents
        {
            get
            {
                // Hands over the buffer that OnGUI and CatchInputEvent fill.
                return this.keyEvents.Events;
            }
        }

        BrowserCursor IBrowserUI.BrowserCursor
        {
            get
            {
                return this.browserCursor;
            }
        }

        BrowserInputSettings IBrowserUI.InputSettings
        {
            get
            {
                return this.browserInputSettings;
            }
        }

        private Vector2 VirtualMousePosition
        {
            get
            {
                // Stays at zero until PostLoad has bound the input service and the view, and again
                // after PreUnload clears them.
                if (this.inputService == null || this.view == null)
                    return Vector2.zero;
                else
                    return InputUtils.GetUIGlobalMousePosition();
            }
        }

        void IBrowserUI.InputUpdate()
        {
            // Lets the key buffer take its step whenever the browser polls for input.
            this.keyEvents.InputUpdate();
        }

        public void OnGUI()
        {
            // Only a window in the Show state feeds GUI events to the key buffer; while hidden or
            // transitioning they are dropped.
            if (this.Visibility != VisibilityState.Show)
                return;
            this.keyEvents.Feed(Event.current);
        }

        public override bool CatchInputEvent(ref InputEvent uiInputEvent)
        {
            // Exit events are swallowed so they cannot close the window through the base handling;
            // closing goes through the close button or the closing address instead.
            if (uiInputEvent.IsExitEvent())
                return true;
            // Non-keyboard events, events of type 512 and the escape key fall through to the base
            // window.
            if (!uiInputEvent.IsKeyboardEvent || (int)uiInputEvent.Type == 512 || uiInputEvent.IsEscapeKey())
                return base.CatchInputEvent(ref uiInputEvent);
            Event e = new Event();
            e.keyCode = (KeyCode)uiInputEvent.Key;
            // Type 128 becomes a key-down and 256 a key-up; any other keyboard type goes to the
            // base window without being buffered.
            if ((int)uiInputEvent.Type == 128)
                e.type = EventType.KeyDown;
            else if ((int)uiInputEvent.Type == 256)
                e.type = EventType.KeyUp;
            else
                return base.CatchInputEvent(ref uiInputEvent);
            // Modifiers travel in the event's custom data. Only one is copied, the first found in
            // the order Shift, Control, Alt, Command, so Shift+Control yields Shift alone.
            Cyrotor.Framework.Input.Modifiers modifiers = (Cyrotor.Framework.Input.Modifiers)(ushort)uiInputEvent.CustomData;
            if ((modifiers & Cyrotor.Framework.Input.Modifiers.Shift) != Cyrotor.Framework.Input.Modifiers.None)
                e.modifiers = EventModifiers.Shift;
            else if ((modifiers & Cyrotor.Framework.Input.Modifiers.Control) != Cyrotor.Framework.Input.Modifiers.None)
                e.modifiers = EventModifiers.Control;
            else if ((modifiers & Cyrotor.Framework.Input.Modifiers.Alt) != Cyrotor.Framework.Input.Modifiers.None)
                e.modifiers = EventModifiers.Alt;
            else if ((modifiers & Cyrotor.Framework.Input.Modifiers.Command) != Cyrotor.Framework.Input.Modifiers.None)
                e.modifiers = EventModifiers.Command;
            // Returning true marks the key as handled once it has been queued for the browser.
            this.keyEvents.Feed(e);
            return true;
        }

        protected override void Load()
        {
            // Buttons are loaded first so they are ready when the click handlers are attached
            // below.
            this.previousButton.LoadIfNecessary();
            this.nextButton.LoadIfNecessary();
            this.homeButton.LoadIfNecessary();
            this.closeButton.LoadIfNecessary();
            base.Load();
            this.previousButton.LeftClick += new System.Action<IUIButton>(this.PreviousButton_LeftClick);
            this.nextButton.LeftClick += new System.Action<IUIButton>(this.NextButton_LeftClick);
            this.homeButton.LeftClick += new System.Action<IUIButton>(this.HomeButton_LeftClick);
            this.closeButton.LeftClick += new System.Action<IUIButton>(this.CloseButton_LeftClick);
        }

        protected override void Unload()
        {
            // Removing a newly built delegate works because delegates compare by target and
            // method, matching the ones added in Load.
            this.previousButton.LeftClick -= new System.Action<IUIButton>(this.PreviousButton_LeftClick);
            this.nextButton.LeftClick -= new System.Action<IUIButton>(this.NextButton_LeftClick);
            this.homeButton.LeftClick -= new System.Action<IUIButton>(this.HomeButton_LeftClick);
            this.closeButton.LeftClick -= new System.Action<IUIButton>(this.CloseButton_LeftClick);
            // The image is cleared and the handle forgotten before the browser texture is
            // released, so the image no longer refers to it.
            this.webRendererImage.Texture = UITexture.None;
            this.browserTextureGuid = Guid.Null;
            if (this.browser != null && this.browser.Texture != null)
                UIRenderingManager.Instance.UnregisterTexture(this.browser.Texture);
            base.Unload();
        }

        public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            // Nothing happens until the window is loaded and the browser is ready; the target size
            // is the image's rectangle converted to screen space.
            if (!this.Loaded || this.browser == null || !this.browser.IsReady)
                return;
            Rect screenRect = this.view.StandardizedRectToScreenRect(this.webRendererImage.UITransform.Rect);
            if (!this.browser.IsReady)
                return;
            // The texture is rebuilt only when it is missing or its size differs from the image's
            // screen rectangle; an 800 by 450 image over a 640 by 360 texture triggers a resize,
            // while equal sizes leave the registration alone.
            if (this.browser.Texture == null || (double)screenRect.width != (double)this.browser.Texture.width ||
                (double)screenRect.height != (double)this.browser.Texture.height)
            {
                // The old texture is unregistered only if a handle was recorded, so the first
                // sizing after the browser becomes ready just registers.
                if (!this.browserTextureGuid.IsNull)
                {
                    UIRenderingManager.Instance.UnregisterTexture(this.browser.Texture);
                    this.browserTextureGuid = Guid.Null;
                }
                // Width and height are truncated to whole pixels; the resized texture is then
                // registered and wrapped for the image.
                this.browser.Resize((int)screenRect.width, (int)screenRect.height);
                this.browserTextureGuid = UIRenderingManager.Instance.RegisterTexture(this.browser.Texture);
                this.webRendererImage.Texture = new UITexture(this.browserTextureGuid, UITextureFlags.None,
                    UITextureColorFormat.Unknown, this.browser.Texture);
            }
        }

        public static void OpenAddress(string startupURL, string closingURL = null, string uiMapperName = null)
        {
            // The window is fetched and reused, and each call overwrites its address fields.
            BrowserModalWindow window = WindowsUtils.GetWindow<BrowserModalWindow>();
            window.currentURL = startupURL;
            window.closingURL = closingURL;
            WindowsUtils.ShowWindow(window, false);
            // If the browser is not ready yet, Browser_WhenReady picks up currentURL later;
            // otherwise navigation starts here.
            if (!(window.browser != null) || !window.browser.IsReady)
                return;
            window.browser.Url = window.currentURL;
        }

        public static void ShowQRCode(string uiMapperName)
        {
            // The mapper is looked up by name; its Description is the text the second button
            // copies to the clipboard.
            UIMapper uiMapper = Utils.DataUtils.GetUIMapper(new StaticString(uiMapperName));
            MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
            {
                Buttons = new[] {new MessageBoxButton.Data(MessageBox.Choice.Acknowledge, null, true), new MessageBoxButton.Data(MessageBox.Choice.CopyURLToClipboard, () =>
                {
                    TextUtils.CopyTextToClipboard(uiMapper.Description);
                    return true;
                }, false)},
                UIMapper = uiMapper
            });
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();
            // Waits for the input service, then takes the fullscreen view used for mouse positions
            // and texture sizing, and only then creates the browser.
            yield return Services.DoWaitForBindService<IInputService>(new System.Action<IInputService>(service => this.inputService = service));
            this.view = UIHierarchyManager.Instance.MainFullscreenView;
            this.InstantiateBrowser();
            // The address label is shown only when the application's accessibility level is at
            // most External.
            this.urlLabel.UITransform.VisibleSelf = Application.Version.Accessibility <= Application.AccessibilityVersion.External;
            yield return Services.DoWaitForBindService<IEncyclopediaService>(new System.Action<IEncyclopediaService>(service => this.encyclopediaService = service));
        }

        protected override void PreUnload()
        {
            // Dropping the services and view makes the mouse properties report no buttons and a
            // zero position until the next PostLoad.
            this.inputService = null;
            this.view = null;
            this.encyclopediaService = null;
            base.PreUnload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            // A null browser here means creation has not succeeded yet; on failure the error is
            // logged and the window hides instantly.
            if (this.browser == null)
            {
                try
                {
                    this.InstantiateBrowser();
                }
                catch (System.Exception ex)
                {
                    Cyrotor.UI.Diagnostics.LogException(ex);
                    this.browser = null;
                    WindowsUtils.HideWindow(this, true);
                }
            }
            else
                this.browser.enabled = true;
        }

        protected override void OnEndShow(bool instant)
        {
            base.OnEndShow(instant);
            // While fully shown, the window is listed among the screens that hide the background;
            // the entry is removed as soon as hiding begins.
            UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
        }

        protected override void OnBeginHide(bool instant)
        {
            UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);
            base.OnBeginHide(instant);
        }

        protected override void OnEndHide(bool instant)
        {
            // Clearing the addresses stops a later Browser_WhenReady from reopening a page and
            // stops an old closing address from matching.
            this.currentURL = string.Empty;
            this.closingURL = string.Empty;
            if (this.browser != null)
                this.browser.enabled = false;
            base.OnEndHide(instant);
        }

        private void InstantiateBrowser()
        {
            // Adds a fresh Browser component to this object; requests for a new window are
            // redirected into the same browser.
            this.browser = this.gameObject.AddComponent<Browser>();
            this.browser.SetNewWindowHandler(Browser.NewWindowAction.Redirect, null);
            this.browserCursor = new BrowserCursor();
            this.browserInputSettings = new BrowserInputSettings();
            this.keyEvents = new KeyEvents();
            // The browser reads mouse, keyboard and cursor state through this window's IBrowserUI
            // members.
            this.browser.UIHandler = this;
            this.browser.WhenReady(new System.Action(this.Browser_WhenReady));
            // Removing before adding keeps each handler attached at most once to this browser.
            this.browser.onLoad -= new System.Action<JSONNode>(this.Browser_OnLoad);
            this.browser.onLoad += new System.Action<JSONNode>(this.Browser_OnLoad);
            this.browser.onNavStateChange -= new System.Action(this.Browser_OnNavStateChange);
            this.browser.onNavStateChange += new System.Action(this.Browser_OnNavStateChange);
        }

        private void Browser_WhenReady()
        {
            // Sizes and registers the texture first, then navigates to a pending address if
            // OpenAddress stored one.
            this.OnResolutionChanged(1f, 1f, (float)this.view.OutputWidth, (float)this.view.OutputHeight);
            if (string.IsNullOrEmpty(this.currentURL))
                return;
            this.browser.Url = this.currentURL;
        }

        private void Browser_OnLoad(JSONNode jsonNode)
        {
            // The status arrives as a double in the JSON and is truncated to an int; a status
            // other than 200 only logs a warning, and the closing check still runs.
            int status = (int)(double)jsonNode["status"].Value;
            string url = jsonNode["url"].Value as string;
            if (status != 200)
                Cyrotor.Diagnostics.LogWarning(
                    string.Format(
                        string.Format("[Browser] Failed to load URL: #{0} (status: #{1}", (object)url, (object)status),
                        new object[0]));
            // Exact string comparison: the window hides only when the loaded URL equals closingURL
            // character for character.
            if (!(url == this.closingURL))
                return;
            WindowsUtils.HideWindow(this, false);
        }

        private void Browser_OnNavStateChange()
        {
            // Keeps the address label in step with every navigation, including back and forward.
            this.urlLabel.Text = this.browser.Url;
        }

        private void PreviousButton_LeftClick(IUIButton button)
        {
            this.browser.GoBack();
        }

        private void NextButton_LeftClick(IUIButton button)
        {
            this.browser.GoForward();
        }

        private void HomeButton_LeftClick(IUIButton button)
        {
            // Home navigates to the encyclopedia service's wiki endpoint.
            this.browser.Url = this.encyclopediaService.WikiEndPoint;
        }

        private void CloseButton_LeftClick(IUIButton button)
        {
            WindowsUtils.HideWindow(this, false);
        }
    }
}
