/*
 * Plays a SubtitleElement as a series of timed, localized lines in one label, then hides itself
 * after the last line. Bind resets the state and shows the panel, and OnBeginShow displays the
 * first line and sizes the panel to it. SpecificUpdate counts each line's seconds down every frame
 * and starts the swap animation for the next line. The text itself only changes when the animation
 * fires its event, which also sets the animation's target size to the new text.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;

    public class DiplomaticScreen_SubtitlePanel : UIPanel
    {
        [SerializeField] private UILabel label;
        [SerializeField] private UIAnimatorComponent labelSwapAnimation;

        private SubtitleElement subtitleElement;
        /// <summary>
        /// -1 means no line is active. The event handler uses it to ignore triggers that arrive
        /// outside a playback.
        /// </summary>
        private int subtitleElementIndex = -1;
        private float subtitleTimer = -1f;

        public void Bind(SubtitleElement subtitleElement)
        {
            this.subtitleElement = subtitleElement;
            subtitleElementIndex = -1;
            subtitleTimer = 0f;
            // Hiding instantly first makes Show run OnBeginShow again, so a new element always
            // restarts from its first line.
            if (Shown)
            {
                Hide(instant: true);
            }

            Show();
        }

        public void Unbind()
        {
            // Pausing stops a running swap, so it cannot keep playing after the element is
            // cleared.
            if (labelSwapAnimation.InProgress)
            {
                labelSwapAnimation.Pause();
            }

            subtitleElement = null;
            subtitleElementIndex = -1;
            Hide();
        }

        /// <summary>
        /// Raises the bottom margin by the third-party subtitle's height while it is visible, so
        /// this panel sits above it; otherwise the margin is 0.
        /// </summary>
        public void UpdateMarginForThirdPartySubtitle(DiplomaticScreen_ThirdPartySubtitle thirdPartySubtitle)
        {
            var bottomAnchor = UITransform.BottomAnchor;
            bottomAnchor.SetMargin(thirdPartySubtitle.UITransform.VisibleSelf
                ? thirdPartySubtitle.UITransform.Height
                : 0f);
            UITransform.BottomAnchor = bottomAnchor;
        }

        protected override void Load()
        {
            labelSwapAnimation.LoadIfNecessary();
            base.Load();
            // The handler is subscribed after base.Load and removed in Unload before base.Unload.
            labelSwapAnimation.EventTrigger += LabelSwapAnimation_EventTrigger;
        }

        protected override void Unload()
        {
            labelSwapAnimation.EventTrigger -= LabelSwapAnimation_EventTrigger;
            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // Resets the swap animation so the first line appears at once, without a swap.
            labelSwapAnimation.ResetAtRatio(0f, true);
            subtitleElementIndex = 0;
            ref readonly var timing = ref subtitleElement.Timings[subtitleElementIndex];
            UITransform.WidthHeight = SetText(timing.LocalizationKey);

            // The first line runs for its own duration, like every later line.
            subtitleTimer = timing.Seconds;
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            // Any overshoot past zero is dropped, because the next line's timer is set fresh
            // rather than added on.
            subtitleTimer -= Time.deltaTime;

            if (subtitleTimer <= 0f)
            {
                subtitleElementIndex++;
                // Example: for timings of 2 s and 3 s, the second line starts after 2 s. After 3 s
                // more the index reaches 2, which equals the length, so the panel hides.
                if (subtitleElementIndex < (subtitleElement?.Timings?.Length ?? 0))
                {
                    subtitleTimer = subtitleElement.Timings[subtitleElementIndex].Seconds;
                    PlayLabelSwap();
                }
                else
                {
                    Hide();
                }
            }
        }

        private Vector2 SetText(string localizationKey)
        {
            label.Text = TextUtils.Localize(localizationKey, false);
            return new Vector2(label.TextWidthWithMargins, label.TextHeightWithMargins);
        }

        private void PlayLabelSwap()
        {
            // The animation starts from the panel's current size; its end size is set in the event
            // handler once the new text is known.
            labelSwapAnimation.FindItem<float>(ItemIdentifiers.Width, UITransform).Min = UITransform.Width;
            labelSwapAnimation.FindItem<float>(ItemIdentifiers.Height, UITransform).Min = UITransform.Height;
            labelSwapAnimation.ResetAtRatio(0f, true);
            labelSwapAnimation.Play();
        }

        /// <summary>
        /// Reacts to any trigger name. It sets the current line's text and makes that text's
        /// measured size the animation's end size.
        /// </summary>
        private void LabelSwapAnimation_EventTrigger(UIAnimatorComponent source, StaticString trigger)
        {
            if (subtitleElementIndex < 0 ||
                subtitleElementIndex >= (subtitleElement.Timings?.Length ?? 0))
            {
                return;
            }

            ref readonly var timing = ref subtitleElement.Timings[subtitleElementIndex];
            var labelDimensions = SetText(timing.LocalizationKey);

            source.FindItem<float>(ItemIdentifiers.Width, UITransform).Max = labelDimensions.x;
            source.FindItem<float>(ItemIdentifiers.Height, UITransform).Max = labelDimensions.y;
        }
    }
}
