using UnityEngine;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Views;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// This is the non-generic pin base that holds the line index. A LineIndex of -1 means the pin
    /// belongs to no line.
    /// </summary>
    public abstract class Pin : UIPanel
    {
        #region Attributes and Properties

        /// <summary>
        /// Gets the index of the line (or line of pins) the pin belongs to.
        /// </summary>
        public int LineIndex { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the right index of the line the pin belongs to.
        /// </summary>
        /// <param name="index">The index of the pin's line.</param>
        internal void SetLineIndex(int index)
        {
            this.LineIndex = index;
        }

        #endregion

        #region UIPanel Callbacks

        protected override void Load()
        {
            base.Load();
            // The line index is reset to -1 on every load, after the base load.
            this.LineIndex = -1;
        }

        #endregion
    }
}
