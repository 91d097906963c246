/*
 * Message popup queued by RuntimeState. It defaults to an Ok button at Error level and is titled
 * with the concrete class name. Message stays null until set, and Dispose takes a
 * MessageBox.Choice but does nothing in this base class.
 */
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Runtime {
    internal class RuntimeStatePopup {
        internal RuntimeStatePopup() {
            this.Buttons = RuntimeStatePopupButtons.Ok;
            this.LogLevel = LogLevel.Error;
            this.Title = this.GetType().Name;
        }

        public RuntimeStatePopupButtons Buttons {
            get;
            internal set;
        }

        public LogLevel LogLevel {
            get;
            internal set;
        }

        public string Message {
            get;
            internal set;
        }

        public string Title {
            get;
            internal set;
        }

        public virtual void Dispose(MessageBox.Choice result) {
        }
    }
}
