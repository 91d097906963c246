/*
 * Queues messages and shows them one at a time in a single MessageBox inside a modal window.
 * ShowMessage stamps each message with a rising token, appends it and opens the window if it is
 * closed, whereupon OnBeginShow binds the queue head to the box. When the box starts hiding, the
 * visibility handler drops the head; once it is hidden, the next entry is shown, or the window
 * closes when none remain. Callers use the returned token to cancel a waiting or showing message,
 * and non-popup entries are purged when a presentation starts or shuts down.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class MessageModalWindow : UIWindow
    {
        public struct Message
        {
            public string Title;
            public string Description;
            public UIMapper UIMapper;
            public MessageBoxButton.Data[] Buttons;
            public Action OnMessageClosed;
            public float TimeoutInSeconds;

            /// <summary>
            /// Set by Enqueue, so any value the caller puts here is overwritten.
            /// </summary>
            internal int Token;
            internal bool Popup;

            /// <summary>
            /// Its token of -1 is never handed out by Enqueue, which starts at 1.
            /// </summary>
            public static readonly Message Empty = new Message() { Token = -1 };
        }
        
        /// <summary>
        /// Left at its default of 0; lastToken starts here, so the first token issued is 1.
        /// </summary>
        public static readonly int NullToken;

        [SerializeField]
        private MessageBox messageBox;

        private int lastToken = NullToken;
        /// <summary>
        /// Index 0 is always the message bound to the box while it is shown.
        /// </summary>
        private ListOfStruct<Message> messagesQueue = new ListOfStruct<Message>();

        /// <summary>
        /// Enqueues before showing so that OnBeginShow finds the message at the head; if the window
        /// is already open, the message just waits its turn.
        /// </summary>
        public static int ShowMessage(Message message)
        {
            MessageModalWindow window = WindowsUtils.GetWindow<MessageModalWindow>();
            int result = window.Enqueue(ref message);
            if (!window.Shown)
            {
                WindowsUtils.ShowWindow(window, false);
            }
            return result;
        }

        public static int ShowMessage(ref Message message)
        {
            MessageModalWindow window = WindowsUtils.GetWindow<MessageModalWindow>();
            int result = window.Enqueue(ref message);
            if (!window.Shown)
            {
                WindowsUtils.ShowWindow(window, false);
            }
            return result;
        }

        public int Enqueue(ref Message message)
        {
            // Pre-incremented, so tokens run 1, 2, 3 and so on for the life of the window.
            int token = (lastToken += 1);
            // The token is stamped on a copy, so the caller's struct keeps its own Token value.
            Message m = message;
            m.Token = token;
            messagesQueue.Add(ref m);
            return token;
        }

        public void Cancel(int token)
        {
            int messagesCount = messagesQueue.Length;
            if (messagesCount > 0)
            {
                // The head is on screen, so it is hidden rather than removed; the Hiding handler
                // removes it and moves to the next entry.
                if (messagesQueue.Data[0].Token == token)
                {
                    OnBoxCloseRequested();
                }
                else
                {
                    // Index 0 is skipped since it was handled above; a token that is not found
                    // leaves the queue unchanged.
                    for (int i = messagesCount - 1; i >= 1; --i)
                    {
                        if (messagesQueue.Data[i].Token == token)
                        {
                            messagesQueue.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        public void OnBoxCloseRequested()
        {
            messageBox.Hide(false);
        }

        public void OnBoxCloseNonPopupsRequested()
        {
            int startIndex = 0;
            if(Shown && messageBox.Shown && messagesQueue.Length > 0 && messagesQueue.Data[0].Popup)
            {
                //If the message box is currently shown, we can't close it since the caller doesn't expcet it to be closed.
                //We'll just skip it then
                startIndex = 1;
            }
            // The entry on screen is left for the Hiding handler to remove.
            for (int i = messageBox.Shown ? 1 : startIndex; i < messagesQueue.Length; i++)
            {
                // Stepping i back after RemoveAt keeps the next entry, which shifted into slot i,
                // from being skipped. Example: [popup on screen, msg, popup, msg] ends as [popup,
                // popup] with the box still shown.
                if (!messagesQueue.Data[i].Popup)
                {
                    messagesQueue.RemoveAt(i);
                    i--;
                }
            }
            // Hiding the box makes the visibility handler remove the head, so a non-popup on
            // screen is dropped through that path.
            if (startIndex == 0)
            {
                messageBox.Hide(false);
            }
        }

        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (inputEvent.IsExitEvent())
            {
                // Whether the box may be dismissed is left to the MessageBox; the exit event is
                // swallowed either way, so it never reaches windows below.
                if (messageBox.TryDismiss())
                {
                    OnBoxCloseRequested();
                }
                return true;
            }
            return base.CatchInputEvent(ref inputEvent);
        }

        public void OnPresentationStarted()
        {
            OnBoxCloseNonPopupsRequested();
        }

        public void OnPresentationShuttingDown()
        {
            OnBoxCloseNonPopupsRequested();
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();
            // Subscribed after the base PostLoad, and PreUnload detaches it before the base unload
            // runs.
            messageBox.VisibilityChange += OnMessageBoxVisibilityChanged;
        }

        protected override void PreUnload()
        {
            // Pending messages are dropped without their callbacks being run.
            messagesQueue.Clear();
            messageBox.VisibilityChange -= OnMessageBoxVisibilityChanged;
            base.PreUnload();
        }

        protected override void OnBeginShow(bool instant)
        {
            // The window can be opened with an empty queue; it then closes itself at once instead
            // of showing a blank box.
            if (!TryShowNextMessage(instant))
            {
                Diagnostics.LogWarning("MessageModalWindow has nothing to show.");
                WindowsUtils.HideWindow(this, true);
            }
        }

        protected override void OnBeginHide(bool instant)
        {
            // The box's Hiding state triggers the handler below, which removes the head message.
            messageBox.Hide(instant);
        }

        private bool TryShowNextMessage(bool instant = false)
        {
            if (messagesQueue.Length > 0)
            {
                // Binds by reference to the queued entry itself, not to a copy.
                messageBox.Bind(this, ref messagesQueue.Data[0]);
                messageBox.Show(instant);
                return true;
            }
            return false;
        }

        private void OnMessageBoxVisibilityChanged(UIAbstractShowable messageBox, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
        {
            switch (newVisibility)
            {
                // Removal happens as hiding begins, so the head is already gone when Hidden asks
                // for the next message. Example: queue [A, B], A hides, leaving [B], which Hidden
                // then shows.
                case UIAbstractShowable.VisibilityState.Hiding:
                    {
                        this.messageBox.Unbind();
                        if (messagesQueue.Length > 0)
                        {
                            messagesQueue.RemoveAt(0);
                        }
                        if (messagesQueue.Length == 0)
                        {
                            WindowsUtils.HideWindow(this, false);
                        }
                    }
                    break;
                case UIAbstractShowable.VisibilityState.Hidden:
                    {
                        // Shows the new head if there is one; otherwise the window is closed,
                        // which also covers a queue that Hiding already emptied.
                        if (!TryShowNextMessage())
                        {
                            WindowsUtils.HideWindow(this, false);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
