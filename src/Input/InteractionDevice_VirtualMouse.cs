using Cyrotor.Framework.Interactions;
using Cyrotor.Framework.Input;

using UnityEngine;

using System.Collections.Generic;
using System.Diagnostics;

namespace Cyrotor.Mercury.Input
{
    /// <summary>
    /// Subclasses only need to implement ProcessInput and use the protected helpers. Queued
    /// messages are sent only while IsActive is true.
    /// </summary>
    public abstract class InteractionDevice_VirtualMouse : InteractionDevice
    {
        /// <summary>
        /// The available mouse states.
        /// </summary>   
        public enum VirtualMouseState
        {
            Inactive = 0,
            Hover = 1,
            Down = 2
        }

        #region Inspector
        /// <summary>
        /// The default is the centre of a 1920x1080 screen.
        /// </summary>
        public Vector2 Position = new Vector2(960f, 540f);

        public bool IsActive;

        /// <summary>
        /// THe current mouse state.
        /// </summary>
        protected VirtualMouseState mouseState = VirtualMouseState.Inactive;

        [SerializeField]
        private Color mouseInactiveColor = Color.white / 2.0f;

        [SerializeField]
        private Color mouseHoverColor = Color.white;

        [SerializeField]
        private Color mouseDownColor = Color.magenta;


        [Header("Debug Draw")]
        [SerializeField]
        protected Vector2 mouseCursorSize = new Vector2(64.0f, 64.0f);

        [SerializeField]
        protected Texture mouseCursorTexture;
        #endregion

        #region Constants
        protected const ushort LeftMouseButtonID = 0;

        protected const ushort RightMouseButtonID = 1;

        /// <summary>
        /// The mouse controller identifier.
        /// </summary>
        protected const ushort TouchControllerID = 4;

        /// <summary>
        /// The identifier of the <c>Character</c> message.
        /// </summary>
        private const ushort CharacterID = 16;

        /// <summary>
        /// The identifier of the <c>KeyDown</c> message.
        /// </summary>
        private const ushort KeyDownID = 17;

        /// <summary>
        /// The identifier of the <c>KeyUp</c> message.
        /// </summary>
        private const ushort KeyUpID = 18;

        /// <summary>
        /// The identifier of the <c>ControllerKeyUp</c> message.
        /// </summary>
        private const ushort ControllerKeyUpID = 24;

        /// <summary>
        /// The identifier of the <c>MouseUpdate</c> message.
        /// </summary>
        private const ushort MouseUpdateID = 40;

        /// <summary>
        /// The identifier of the <c>MouseMove</c> message.
        /// </summary>
        private const ushort MouseMoveID = 0x24;

        /// <summary>
        /// The identifier of the <c>MouseWheel</c> message.
        /// </summary>
        private const ushort MouseWheelID = 0x25;

        /// <summary>
        /// The identifier of the <c>MouseButtonDown</c> message.
        /// </summary>
        private const ushort MouseButtonDownID = 0x21;

        /// <summary>
        /// The identifier of the <c>MouseButtonUp</c> message.
        /// </summary>
        private const ushort MouseButtonUpID = 0x22;

        /// <summary>
        /// The width in pixels of the invisible margin around the screen.
        /// </summary>
        /// <remarks>
        /// This is used to avoid generating a <c>null</c> mouse motion when confined to the screen.
        /// </remarks>
        private const float MarginPixelSize = 15.0f;
        #endregion

        #region Component Data
        /// <summary>
        /// The identifier of a marker message that defers the remaining queued messages to the next frame.
        /// </summary>
        /// <remarks>
        /// We <i>must</i> use this message to offset the messages that we produce by one frame, so that the next frame isn't scrambled.
        /// </remarks>
        private const ushort WaitUntilNextFrameID = 0xabcd;

        /// <summary>
        /// Messages are queued by the subclass during ProcessInput and drained in LateUpdate of the
        /// same frame.
        /// </summary>
        protected readonly MessageQueue Queue = new MessageQueue();

        /// <summary>
        /// The maximum number of messages that we can queue for a single frame.
        /// </summary>
        private const int MaximumNumberOfMessagesPerFrame = 32;

        /// <summary>
        /// The buffer of messages to send for a particular frame.
        /// </summary>
        private readonly Message[] buffer = new Message[MaximumNumberOfMessagesPerFrame];
        #endregion

        #region Overrides
        /// <summary>
        /// Processes input events from the underlying input subsystem (<b><i>Unity</i></b>, <b><i>Windows</i></b>, <i>et cetera</i>) and dispatches the appropriate messages through this device.
        /// </summary>
        protected abstract void ProcessInput();

        /// <summary>
        /// Every message is passed on unchanged; this device does not consume any.
        /// </summary>
        protected override InteractionResponse OnMessage(ref Message message) { return InteractionResponse.Propagate; }
        #endregion

        #region Message Handling

        protected void SetPosition(Vector2 value)
        {
            Position = value;
        }

        /// <summary>
        /// Pushes a message describing a mouse movement to the internal queue.
        /// </summary>
        /// <param name="from">The previous position of the mouse.</param>
        /// <param name="to">The new position of the mouse.</param>
        protected void MouseMove(Vector2 from, Vector2 to)
        {
            // Use a 15px margin around the screen.
            to.x = Mathf.Clamp(to.x, MarginPixelSize, Screen.width - MarginPixelSize);
            to.y = Mathf.Clamp(to.y, MarginPixelSize, Screen.height - MarginPixelSize);
            Log(string.Format("MouseMove({0}, {1})", from, to));

            // Deltas are previous minus new position, so moving right or up gives a negative
            // delta. The short cast keeps the sign and the ushort cast carries its
            // two's-complement bits; Translate casts them back to short.
            var dx = (ushort)((short)(from.x - to.x));
            // Example: from.y = 500 and clamped to.y = 520 gives -20, sent as 0xFFEC. A jump
            // beyond the short range of -32768..32767 would wrap.
            var dy = (ushort)((short)(from.y - to.y));
            PushMessage(MouseMoveID, dx, dy, 0, TouchControllerID);
            // The stored position is the clamped value, so the next move's delta starts from where
            // the cursor actually went.
            SetPosition(to);
        }

        /// <summary>
        /// Pushes a message describing a mouse button's release to the internal queue.
        /// </summary>
        /// <param name="buttonID">The button identifier.</param>
        protected void MouseUp(ushort buttonID)
        {
            Log(string.Format("MouseUp({0})", buttonID));
            PushMessage(MouseButtonUpID, buttonID, 0, 0, TouchControllerID);
        }

        /// <summary>
        /// Pushes a message describing a mouse button's press to the internal queue.
        /// </summary>
        /// <param name="buttonID">The button identifier.</param>
        protected void MouseDown(ushort buttonID)
        {
            Log(string.Format("MouseDown({0})", buttonID));
            PushMessage(MouseButtonDownID, buttonID, 0, 0, TouchControllerID);
        }

        /// <summary>
        /// Pushes a composite <b>Click</b> event.
        /// </summary>
        /// <param name="clickPosition">The click position.</param>
        /// <param name="buttonID">The button identifier.</param>
        protected void MouseClick(Vector2 clickPosition, ushort buttonID)
        {
            Log(string.Format("SimulateClick({0}, {1})", clickPosition, buttonID));
            // Move, down and up are queued in that order with no frame marker between them, so all
            // three go out in the same frame unless the 32-message buffer fills.
            MouseMove(Position, clickPosition);
            MouseDown(buttonID);
            MouseUp(buttonID);
        }

        protected void KeyDown(KeyCode keyCode)
        {
            Log(string.Format("KeyDown({0})", keyCode));
            PushMessage(KeyDownID, (ushort)keyCode, 0, 0, TouchControllerID);
        }

        protected void KeyTap(KeyCode keyCode)
        {
            Log(string.Format("KeyTap({0})", keyCode));
            KeyDown(keyCode);
            // The marker makes the key-up go out a frame after the key-down, so the press is seen
            // for at least one frame.
            WaitUntilNextFrame();
            KeyUp(keyCode);
        }

        protected void KeyUp(KeyCode keyCode)
        {
            Log(string.Format("KeyUp({0})", keyCode));
            PushMessage(KeyUpID, (ushort)keyCode, 0, 0, TouchControllerID);
        }

        protected void WheelScroll(float inputWheelX, float inputWheelY)
        {
            // Wheel values are scaled by 1000 and truncated to whole units. Example: 0.25 becomes
            // 250. A negative value is cast through short so its two's-complement bits are kept,
            // and Translate reads it back as short.
            inputWheelX *= 1000;
            inputWheelY *= 1000;

            Log($"WheelScoll(x:{inputWheelX}; y:{inputWheelY})");
            // 37 is the same value as MouseWheelID (0x25).
            PushMessage(37, (ushort)((short)inputWheelX), (ushort)((short)inputWheelY), 0, TouchControllerID);
        }
        #endregion

        #region Queue Handling

        /// <summary>
        /// Waits until next frame.
        /// </summary>
        /// <remarks>
        /// Useful to offset simulated events that may be scrambled.
        /// </remarks>
        private void WaitUntilNextFrame() { PushMessage(WaitUntilNextFrameID); }

        /// <summary>
        /// Encapsulates <see cref="MessageQueue.PushMessage(ushort, ushort, ushort, ushort, ushort)"/>().
        /// </summary>
        /// <param name="id">The message identifier.</param>
        /// <param name="x">The x-coordinate of the mouse, or the identifier of the pressed button.</param>
        /// <param name="y">The y-coordinate of the mouse.</param>
        /// <param name="modifiers">The modifiers.</param>
        /// <param name="controller">The controller identifier.</param>
        private void PushMessage(ushort id, ushort x = 0, ushort y = 0, ushort modifiers = 0, ushort controller = 0)
        {
            Queue.PushMessage(id, x, y, modifiers, controller);
        }
        #endregion

        #region Reporting
        /// <summary>
        /// Every queued and sent message is logged while this stays true.
        /// </summary>
        private static bool showDebugLogs = true;
        /// <summary>
        /// Archive a message.
        /// </summary>
        /// <param name="message">Message.</param>
        protected static void Log(string message) 
        { 
            if (showDebugLogs)
                Diagnostics.Log(string.Format ("[VirtualMouse] [{0}] {1}", Time.frameCount, message)); 
        }
        #endregion

        #region Engine Messaging
        /// <summary>
        /// Sends the queued messages.
        /// </summary>
        private void LateUpdate()
        {
            // Do not process inputs and send messages
            if (!IsActive) return;

            // update from inputs
            ProcessInput();

            // At most 32 messages go out per frame. Anything left in the queue, or anything after
            // a frame marker, stays queued for the next LateUpdate.
            var count = Queue.PopulateMessageBuffer(buffer);
            if (count > 0) 
                base.SendMessages (buffer, 0, count);
                  
        }

        /// <summary>
        /// Describes a queue of messages to send through the device.
        /// </summary>
        protected class MessageQueue
        {
            /// <summary>
            /// The queued messages.
            /// </summary>
            private readonly Queue<Message> queue = new Queue<Message>(MaximumNumberOfMessagesPerFrame);

            /// <summary>
            /// Populates the message buffer with queued messages.
            /// </summary>
            /// <param name="buffer">The buffer to populate.</param>
            /// <returns>The total number of messages to send.</returns>
            public int PopulateMessageBuffer(Message[] buffer)
            {
                // An empty queue returns 0, and LateUpdate then skips SendMessages.
                if (queue.Count <= 0)
                    return 0;

                var index = 0;
                while (queue.Count > 0)
                {
                    // The buffer is full. The current message has not been dequeued yet, so
                    // nothing is lost.
                    if (index == buffer.Length)
                    {
                        Diagnostics.LogWarning("Too many queued messages, will continue to send next frame.");
                        break;
                    }

                    var message = queue.Dequeue();
                    // The marker is consumed here and never sent. Everything after it waits for
                    // the next frame.
                    if (message.ID == WaitUntilNextFrameID)
                    {
                        Log("Waiting until next frame.");
                        break;
                    }

                    Log("Sending message: " + Translate(message));
                    buffer[index++] = message;
                }

                return index;
            }

            public void PushMessage(ushort id, ushort x, ushort y, ushort modifiers = 0, ushort controller = 0)
            {
                var message = new Message
                {
                    ID = id,
                    Parameter =
                    {
                        UInt16_0 = x,
                        UInt16_1 = y,
                        UInt16_2 = modifiers,
                        UInt16_3 = controller
                    }
                };

                // MouseUpdate messages are still queued; they are only left out of the log.
                if (message.ID != MouseUpdateID) // too much unmeaning spam
                    Log("Queueing message: " + Translate(message));

                queue.Enqueue(message);
            }

            private static string Translate(Message message)
            {
                // Used only for the name shown in the log text; the switch matches on the raw ID.
                var msgId = (MessageID)message.ID;
                switch (message.ID)
                {
                    case CharacterID:
                        return string.Format
                        (
                            "MESSAGE ID={0:x4}, Parameter={1:x8}, Reference={2} --- Char='{3}'",
                            message.ID,
                            (ulong)message.Parameter,
                            message.Reference != null ? message.Reference.GetType().FullName : "null",
                            (char)message.Parameter.UInt16_0
                        );
                    case KeyDownID:
                    case KeyUpID:
                        return string.Format
                        (
                            "MESSAGE ID={0:x4}, Parameter={1:x8}, Reference={2} --- {4}, KeyCode='{3}'",
                            message.ID,
                            (ulong)message.Parameter,
                            message.Reference != null ? message.Reference.GetType().FullName : "null",
                            ((KeyCode)message.Parameter.UInt16_0).ToString(),
                            msgId.ToString()
                        );
                    case ControllerKeyUpID:
                        return string.Format
                        (
                            "MESSAGE ID={0:x4}, Parameter={1:x8}, Reference={2} --- {4}, KeyCode='{3}' * {5}",
                            message.ID,
                            (ulong)message.Parameter,
                            message.Reference != null ? message.Reference.GetType().FullName : "null",
                            ((KeyCode)message.Parameter.UInt16_0).ToString(),
                            msgId.ToString(),
                            message.Parameter.UInt16_1
                        );
                    case MouseButtonDownID:
                    case MouseButtonUpID:
                        return string.Format
                        (
                            "MESSAGE ID={0:x4}, Parameter={1:x8}, Reference={2} --- {4}, Button={3}",
                            message.ID,
                            (ulong)message.Parameter,
                            message.Reference != null ? message.Reference.GetType().FullName : "null",
                            message.Parameter.UInt16_0.ToString(),
                            msgId.ToString()
                        );
                    // Move, wheel and update parameters are shown as signed shorts to undo the
                    // ushort packing of negative deltas.
                    case MouseMoveID:
                    case MouseWheelID:
                    case MouseUpdateID:
                        return string.Format
                        (
                            "MESSAGE ID={0:x4}, Parameter={1:x8}, Reference={2} --- {5}, Delta={3},{4}",
                            message.ID,
                            (ulong)message.Parameter,
                            message.Reference != null ? message.Reference.GetType().FullName : "null",
                            ((short)message.Parameter.UInt16_0).ToString(),
                            ((short)message.Parameter.UInt16_1).ToString(),
                            msgId.ToString()
                        );
                    default:
                        return string.Format
                        (
                            "MESSAGE ID={0:x4}, Parameter={1:x8}, Reference={2}",
                            message.ID,
                            (ulong)message.Parameter,
                            message.Reference != null ? message.Reference.GetType().FullName : "null"
                        );
                }
            }
        }
        #endregion
    }
}
