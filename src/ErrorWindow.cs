/*
 * Turns logged errors into a popup queue. Error and critical entries from the framework's
 * Diagnostics log and from Unity's log callback are wrapped in Message objects, hashed by their
 * text, and appended to a shared list unless that hash was ignored. LateUpdate opens the window
 * when the list has entries and nothing is shown. ShowNextMessage then displays the head of the
 * list, which stays queued until a button removes it. The window runs only when the application
 * version's accessibility is below Alpha, and while it is visible it subscribes to the interaction
 * service so that clicks reach its own buttons.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Interactions;
using Cyrotor.Framework.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Application = Cyrotor.Framework.Application;
namespace Cyrotor.Mercury
{
    public class ErrorWindow : Cyrotor.Framework.Behaviour
    {
        /// <summary>
        /// Set in Awake once the log hooks are in place, and cleared in OnDestroy, so Count reports
        /// 0 when no window exists.
        /// </summary>
        private static ErrorWindow instance;
        /// <summary>
        /// Pending messages in arrival order, with index 0 being the one on screen; the list object
        /// itself serves as the lock for the queue.
        /// </summary>
        private List<Message> messages = new List<Message>();
        /// <summary>
        /// Hashes the user chose to ignore; new messages carrying one of these hashes are dropped
        /// on arrival for the rest of this window's life.
        /// </summary>
        private HashSet<string> ignores = new HashSet<string>();
        /// <summary>
        /// Starts with an empty handler, so raising the event never hits null; it fires each time
        /// ShowNextMessage runs, including when the queue has emptied.
        /// </summary>
        public static event Action Changed = (() => { });
        public static int Count
        {
            get { return instance?.messages.Count ?? 0; }
        }
        /// <summary>
        /// Null whenever the window is hidden; LateUpdate relies on this to decide whether to open
        /// it.
        /// </summary>
        private Message DisplayedMessage { get; set; }
        public void Button_Continue()
        {
            // The shown message sits at the head of the queue, so removing index 0 drops it before
            // the next one is shown or the window hides.
            lock (this.messages)
            {
                this.messages.RemoveAt(0);
            }
            this.ShowNextMessage();
        }
        public void Button_CopyToClipboard()
        {
            this.CopyToClipboard();
        }
        public void Button_IgnoreAndContinue()
        {
            // Only a message with a hash can be ignored: its hash is remembered, and every queued
            // copy with the same hash is removed, not just the one on screen.
            if (this.DisplayedMessage != null && string.IsNullOrEmpty(this.DisplayedMessage.Hash) == false)
            {
                this.ignores.Add(this.DisplayedMessage.Hash);
                lock (this.messages)
                {
                    this.messages.RemoveAll(message => (message.Hash == this.DisplayedMessage.Hash));
                }
            }
            this.ShowNextMessage();
        }
        public void Button_Quit()
        {
            Application.Quit();
        }
        public void Button_TakeScreenshot()
        {
            this.StartCoroutine("TakeScreenshot");
        }
        protected override void Awake()
        {
            base.Awake();
            // Without the canvas nothing can be shown, so the component logs and removes itself
            // before hooking any log event.
            if (this.errorWindowCanvas == null)
            {
                Diagnostics.LogError("Field 'errorWindowCanvas' of type 'UnityEngine.Canvas' is null in game object (name: '{0}').", new object[]
                {
                    base.gameObject.name
                });

                UnityEngine.Object.Destroy(this);
                return;
            }

            // At Alpha accessibility or above there is no error window: the component destroys
            // itself and subscribes to nothing.
            if (Application.Version.Accessibility < Cyrotor.Framework.Accessibility.Alpha)
            {
                Diagnostics.MessageLogged += Diagnostics_MessageLogged;

                // Unity's log callback feeds engine errors, asserts and exceptions into the same
                // queue.
                UnityEngine.Application.logMessageReceived += Application_LogMessageReceived;

                if (this.errorWindowCanvas != null)
                {
                    this.errorWindowCanvas.gameObject.SetActive(false);
                }

                instance = this;

                // Button captions are localized once the localization service is bound, which may
                // happen after Awake has returned.
                UnityCoroutine.StartCoroutine(this, DoWaitForLocalizationService, null);
                return;
            }
            UnityEngine.Object.Destroy(this);
            return;
        }
        protected virtual void LateUpdate()
        {
            int count;
            lock (this.messages)
            {
                count = this.messages.Count;
            }
            // Opens only from the idle state, so a message that arrives while another is displayed
            // waits in the queue instead of replacing it.
            if (this.visible == false && this.DisplayedMessage == null && count != 0)
            {
                this.ShowWindow();
                this.ShowNextMessage();
            }
        }
        protected virtual void OnDestroy()
        {
            instance = null;
            Diagnostics.MessageLogged -= Diagnostics_MessageLogged;
            UnityEngine.Application.logMessageReceived -= Application_LogMessageReceived;
        }
        [SerializeField]
        private OverlayCamera overlayCamera;
        [SerializeField]
        private Canvas errorWindowCanvas;
        [SerializeField]
        private Text errorWindowTitle;
        [SerializeField]
        private Text errorWindowContent;
        private bool visible;
        /// <summary>
        /// Subscription handle from the interaction service while the window is visible; ShowWindow
        /// uses it to unsubscribe.
        /// </summary>
        private InteractionID interactionID;
        private void Application_LogMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Error becomes an ErrorMessage, and Assert and Exception both become Critical popups;
            // every other log type is ignored.
            switch (type)
            {
                case LogType.Error:
                    var exceptionError = new ErrorMessage(condition, stackTrace);
                    // The message has to be built first because the ignore check works on the hash
                    // of its content.
                    if (!string.IsNullOrEmpty(exceptionError.Hash) && this.ignores.Contains(exceptionError.Hash))
                    {
                        break;
                    }
                    lock (this.messages)
                    {
                        this.messages.Add(exceptionError);
                    }
                    break;
                case LogType.Assert:
                case LogType.Exception:
                    var exception = new UnhandledExceptionPopup(condition, stackTrace);
                    if (!string.IsNullOrEmpty(exception.Hash) && this.ignores.Contains(exception.Hash))
                    {
                        break;
                    }
                    lock (this.messages)
                    {
                        this.messages.Add(exception);
                    }
                    break;
                default:
                    break;
            }
        }
        private void CopyToClipboard()
        {
            UnityEngine.GUIUtility.systemCopyBuffer = this.DisplayedMessage.Content;
        }
        private void Diagnostics_MessageLogged(LogMessage message)
        {
            // Uses the same mapping as the Unity callback: Error becomes an ErrorMessage, Critical
            // becomes an ExceptionPopup, and other levels are dropped.
            switch (message.LogLevel)
            {
                case LogLevel.Error:
                    var error = new ErrorMessage(message);
                    if (string.IsNullOrEmpty(error.Hash) || this.ignores.Contains(error.Hash) == false)
                    {
                        lock (this.messages)
                        {
                            this.messages.Add(error);
                        }
                    }

                    break;
                case LogLevel.Critical:
                    var popup = new ExceptionPopup(message);
                    if (string.IsNullOrEmpty(popup.Hash) || this.ignores.Contains(popup.Hash) == false)
                    {
                        lock (this.messages)
                        {
                            this.messages.Add(popup);
                        }
                    }

                    break;
                default:
                    break;
            }
        }
        
        private IEnumerator DoWaitForLocalizationService()
        {
            ILocalizationService localizationService = null;
            // Suspends until the service is bound; the callback stores it in the local variable
            // before the loop runs.
            yield return Services.DoWaitForBindService<ILocalizationService>(service => localizationService = service);

            // Localize the Buttons in the ErrorWindow.
            Button[] errorWindowButtons = GetComponentsInChildren<Button>(true);
            for (int i = 0; i < errorWindowButtons.Length; i++)
            {
                // The key is the button name without its first seven characters, so "Button_Quit"
                // becomes "Quit".
                var localizationStringID = errorWindowButtons[i].name.Substring("Button".Length + 1);

                var buttonDisplayText = errorWindowButtons[i].GetComponentInChildren<Text>();
                buttonDisplayText.text = localizationService.Localize(localizationStringID, buttonDisplayText.text);
            }
        }
        private void ShowNextMessage()
        {
            if (Changed != null)
            {
                Changed();
            }

            Message next;
            lock (this.messages)
            {
                // Reads the head without removing it; the message stays at index 0 until a button
                // removes it.
                next = (this.messages.Count != 0) ? this.messages[0] : null;
            }
            if (next == null)
            {
                // An empty queue hides the window and resets DisplayedMessage, so LateUpdate can
                // reopen the window for the next error.
                this.ShowWindow(false);
                this.DisplayedMessage = null;
                return;
            }
            this.DisplayedMessage = next;
            // The title is the level name, so error messages show Error and both popup kinds show
            // Critical.
            this.errorWindowTitle.text = this.DisplayedMessage.LogLevel.ToString();
            var maximumCountMessages = 5;
            // Caps the text at 65000 / 5 = 13000 characters, so a 20000-character stack trace is
            // cut to its first 13000.
            var maximumLengthPerMessage = 65000 / maximumCountMessages;
            if (this.DisplayedMessage.Content.Length > maximumLengthPerMessage)
            {
                // The cut text is stored back into the message, so the clipboard copy gets the
                // shortened text too.
                this.DisplayedMessage.Content = this.DisplayedMessage.Content.Substring(0, maximumLengthPerMessage);
            }
            this.errorWindowContent.text = this.DisplayedMessage.Content;
        }
        private void ShowWindow(bool value = true)
        {
            this.errorWindowCanvas.gameObject.SetActive(value);
            this.visible = value;
            // The overlay camera is optional; when it is set, it is toggled together with the
            // canvas under the errorwindow tag.
            if (this.overlayCamera != null)
            {
                this.overlayCamera.SetActive(value, new string[] { "errorwindow" });
            }
            IInteractionService service = Services.GetService<IInteractionService>();
            if (service != null)
            {
                if (value == true)
                {
                    // While the window is shown, MessageHandler is subscribed under the type name,
                    // so input reaches the window through the interaction service.
                    this.interactionID = service.Subscribe(GetType().Name, MessageHandler, 49, 1000);
                }
                else if (this.interactionID != InteractionID.Zero)
                {
                    // Nothing is unsubscribed when no handle is held.
                    this.interactionID = service.Unsubscribe(this.interactionID);
                }
            }
        }
        private IEnumerator TakeScreenshot()
        {
            // The window is hidden and the frame is allowed to finish, so the capture shows the
            // game rather than the popup.
            this.errorWindowCanvas.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            var time = DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss");
            // The file goes in the application's temp directory, named Error_ followed by the
            // local time to the second.
            var screenshotPath = Path.Combine(Application.TempDirectory, string.Format("Error_{0}.png", time));
            var directory = Path.GetDirectoryName(screenshotPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            ScreenCapture.CaptureScreenshot(screenshotPath);
            // Waits another frame before showing the window again, because the capture is taken at
            // the end of a frame.
            yield return new WaitForEndOfFrame();
            this.errorWindowCanvas.gameObject.SetActive(true);
            yield break;
        }
        private InteractionResponse MessageHandler(ref Cyrotor.Framework.Interactions.Message message)
        {
            IInputService service = Services.GetService<IInputService>();
            if (service != null)
            {
                switch (message.ID)
                {
                    case 33:
                        // For interaction message 33 whose UInt16_3 field is at least 3, the click
                        // goes to the first canvas button whose rectangle contains the mouse
                        // position, so at most one button fires.
                        if (message.Parameter.UInt16_3 >= 3)
                        {
                            Button[] canvasButtons = errorWindowCanvas.GetComponentsInChildren<Button>();
                            for (int i = 0; i < canvasButtons.Length; i++)
                            {
                                Button button = canvasButtons[i];
                                RectTransform buttonRect = button.GetComponent<RectTransform>();
                                if (RectTransformUtility.RectangleContainsScreenPoint(buttonRect, service.MousePosition))
                                {
                                    button.onClick?.Invoke();
                                    break;
                                }
                            }
                        }
                        break;
                }
            }
            // Returns Unbreakable for every message, including when no input service exists.
            return InteractionResponse.Unbreakable;
        }
        /// <summary>
        /// Error-level message that can be built from either log source.
        /// </summary>
        private class ErrorMessage : Message
        {
            public ErrorMessage()
            {
                this.LogLevel = LogLevel.Error;
            }
            public ErrorMessage(string condition, string stackTrace)
                : this()
            {
                this.Parse(condition, stackTrace);
            }
            public ErrorMessage(LogMessage message)
                : this()
            {
                this.Parse(message);
            }
        }
        /// <summary>
        /// Critical popup built from a framework Diagnostics entry.
        /// </summary>
        private class ExceptionPopup : Message
        {
            public ExceptionPopup()
            {
                this.LogLevel = LogLevel.Critical;
            }
            public ExceptionPopup(LogMessage message)
                : this()
            {
                this.Parse(message);
            }
        }
        /// <summary>
        /// Base for queued messages; it holds the text, its level, and a hash that identifies
        /// identical messages for ignoring.
        /// </summary>
        private abstract class Message
        {
            /// <summary>
            /// Shared static builder and hasher: each is used under its own lock, so messages may
            /// be built from several threads.
            /// </summary>
            private static readonly StringBuilder StringBuilder;
            private static readonly MD5 MD5;
            private string content = string.Empty;
            private string hash = string.Empty;
            static Message()
            {
                StringBuilder = new StringBuilder();
                MD5 = MD5.Create();
            }
            protected Message()
            {
            }
            public string Content
            {
                get
                {
                    return this.content;
                }
                set
                {
                    this.content = value;
                    // Every assignment rehashes: the text is encoded as ASCII, hashed with MD5,
                    // and rendered by BitConverter as dash-separated hex pairs; non-ASCII
                    // characters all encode as '?', so texts that differ only in those characters
                    // share a hash.
                    var bytes = Encoding.ASCII.GetBytes(value);
                    byte[] result;
                    lock (MD5)
                    {
                        // A HashAlgorithm instance is not safe for concurrent use, so hashing is
                        // serialized on the shared MD5 object.
                        result = MD5.ComputeHash(bytes);
                    }
                    this.hash = BitConverter.ToString(result);
                }
            }
            public string Hash
            {
                get
                {
                    return this.hash;
                }
            }
            public LogLevel LogLevel
            {
                get;
                set;
            }
            protected void Parse(string condition, string stackTrace)
            {
                lock (StringBuilder)
                {
                    // The shared builder still holds the previous message's text, so it has to be
                    // cleared first.
                    StringBuilder.Length = 0;
                    StringBuilder.Append(condition);
                    if (string.IsNullOrEmpty(stackTrace) == false)
                    {
                        // A blank line separates the condition from a non-empty stack trace; with
                        // no trace, the content is the condition alone.
                        StringBuilder.Append("\r\n");
                        StringBuilder.Append("\r\n");
                        StringBuilder.Append(stackTrace);
                    }
                    this.Content = StringBuilder.ToString();
                }
            }
            protected void Parse(LogMessage message)
            {
                lock (StringBuilder)
                {
                    StringBuilder.Length = 0;
                    StringBuilder.Append(message.Message);
                    if (message.StackFrames != null && message.StackFrames.Length != 0)
                    {
                        StringBuilder.Append("\r\n");
                        for (int i = 0; i < message.StackFrames.Length; i++)
                        {
                            System.Diagnostics.StackFrame stackFrame = message.StackFrames[i];
                            // Null frames are skipped, and a frame without a method prints Unknown
                            // as its name.
                            if (stackFrame != null)
                            {
                                StringBuilder.Append("\r\n");
                                var method = stackFrame.GetMethod();
                                string name = (method != null) ? method.Name : "Unknown";
                                string fileName = stackFrame.GetFileName();
                                int fileLineNumber = stackFrame.GetFileLineNumber();
                                StringBuilder.AppendFormat("at {0} in {1}:line {2}", name, fileName, fileLineNumber);
                            }
                        }
                    }
                    this.Content = StringBuilder.ToString();
                }
            }
        }
        /// <summary>
        /// Critical popup built from Unity's assert and exception callbacks.
        /// </summary>
        private class UnhandledExceptionPopup : Message
        {
            public UnhandledExceptionPopup()
            {
                this.LogLevel = LogLevel.Critical;
            }
            public UnhandledExceptionPopup(string condition, string stackTrace)
                : this()
            {
                this.Parse(condition, stackTrace);
            }
        }
    }
}
