/*
 * Shows an action's duration in a label and hides the whole component when there is nothing
 * positive to show. One overload formats a single duration; the other builds the label from a
 * remaining and a maximum duration through FormatRatio.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;

    /// <summary>
    /// Display a duration for <see cref="ActionItem"/>.
    /// </summary>
    public class ActionItem_Duration : UIComponent, IActionAppendix
    {
        #region Editor

        [UnityEngine.SerializeField]
        private UILabel durationLabel;

        #endregion

        #region Public API

        /// <summary>
        /// Refresh the duration. (The first time the action is activated.)
        /// </summary>
        public void Refresh(int duration)
        {
            // Visibility doubles as the guard: a zero or negative duration hides the component and
            // leaves the label's previous text as it was.
            this.UITransform.VisibleSelf = duration > 0;
            if (this.UITransform.VisibleSelf)
            {
                this.durationLabel.Text = FormatUtils.FormatDuration(duration, true);
            }
        }

        /// <summary>
        /// Refresh the duration.
        /// </summary>
        public void Refresh(int remainingDuration, int maxDuration)
        {
            // Both values must be positive; for example, remaining 3 with max 0 hides the
            // component and skips formatting.
            this.UITransform.VisibleSelf = remainingDuration > 0 && maxDuration > 0;
            if (this.UITransform.VisibleSelf)
            {
                string remaining = FormatUtils.FormatDuration(remainingDuration);
                string max = FormatUtils.FormatDuration(maxDuration);
                this.durationLabel.Text = FormatUtils.FormatDuration(FormatUtils.FormatRatio(remainingDuration, maxDuration));
            }
        }
        #endregion

        #region IActionAppendix

        void IActionAppendix.LoadIfNecessary() => base.LoadIfNecessary();
        #endregion
    }
}
