/*
 * Drives one banner entry bound to a notification wrapper, which may hold several notifications
 * paged by index. Bind attaches it and collapses it instantly; Refresh fills the picto, count,
 * tooltip, focus button and read styling for one index and passes that index to the expansion
 * panel; Unbind hides and resets it. Clicks are never acted on here but forwarded to the Listener,
 * whose owner decides what to expand, page, focus or acknowledge. Changes in the expansion's
 * visibility gate the acknowledge button and report back to the listener. Items sort unread first,
 * then by newest latest notification id.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.UI;
    using Cyrotor.UI.Audio;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;

    public class NotificationBanner_Item : UIComponent, System.IComparable<NotificationBanner_Item>
    {
        /// <summary>
        /// Receives every user request from the item; each call passes the item so one listener can
        /// serve many banners.
        /// </summary>
        public interface IListener
        {
            void OnExpandRequested(NotificationBanner_Item item);

            void OnExpandCompleted(NotificationBanner_Item item, bool expanded);

            void OnPreviousNotifRequested(NotificationBanner_Item item);

            void OnNextNotifRequested(NotificationBanner_Item item);

            void OnFocusRequested(NotificationBanner_Item item);

            void OnAcknowledgementRequested(NotificationBanner_Item item);
        }

        /// <summary>
        /// Stays -1 while the item is unbound.
        /// </summary>
        public int NotificationWrapperId => this.wrapperId;

        public int CurrentNotificationIndex => this.notifIndex;

        public bool IsExpanded => this.expansion.Shown;

        public UIAbstractShowable.VisibilityState ExpansionState => this.expansion.Visibility;

        public bool IsRead => this.isRead;

        /// <summary>
        /// Not serialized, so it has to be set from code; while it is null, every click is dropped
        /// by the null-conditional calls.
        /// </summary>
        [System.NonSerialized]
        public IListener Listener;
        [UnityEngine.SerializeField]
        private UIImage picto;
        [UnityEngine.SerializeField]
        private UILabel countLabel;
        [UnityEngine.SerializeField]
        private NotificationBanner_ItemExpansion expansion;
        [UnityEngine.SerializeField]
        private StyleAdditionalTagListeners readTagListeners;
        [UnityEngine.SerializeField]
        private StyleAdditionalTagListeners contextReadTagListeners;
        [UnityEngine.SerializeField]
        private StyleAdditionalTagListeners leftRightTagsListeners;
        [UnityEngine.SerializeField]
        private UIButton expandButton;
        [UnityEngine.SerializeField]
        private UITooltip expandButtonTooltip;
        [UnityEngine.SerializeField]
        private UIButton acknowledgeButton;
        [UnityEngine.SerializeField]
        private UIButton focusButton;
        [UnityEngine.SerializeField]
        private UIButton nextButton;
        [UnityEngine.SerializeField]
        private UIButton previousButton;

        /// <summary>
        /// One tooltip target is kept for the item's lifetime: Bind binds it to the tooltip and
        /// Refresh rewrites its title and description.
        /// </summary>
        private TitleAndDescription expandButtonTooltipTarget = new TitleAndDescription();
        private int wrapperId = -1;
        /// <summary>
        /// Cached by Refresh for sorting; -1 while unbound.
        /// </summary>
        private int latestNotificationId = -1;
        /// <summary>
        /// Bind sets it to 0 and Unbind to -1.
        /// </summary>
        private int notifIndex;
        private bool isRead;
        /// <summary>
        /// Null while unbound; SetExpand needs it for audio and returns without changing visibility
        /// when it is null and the state would change.
        /// </summary>
        private NotificationUIMapper uiMapper;

        /// <summary>
        /// The mapper is stored before SetExpand runs, so collapsing an expanded item can play its
        /// hide sound instead of hitting the early return. Texts and the tooltip title are not
        /// filled here; Refresh does that.
        /// </summary>
        public void Bind(NotificationDataWrapper wrapper)
        {
            this.wrapperId = wrapper.Id;
            this.notifIndex = 0;
            this.uiMapper = wrapper.NotificationUIMapper;
            this.expandButtonTooltipTarget.DebugInfo = wrapper.NotificationDataType.Name;
            this.expandButtonTooltip.Bind(TooltipUtils.TitleAndDescription, this.expandButtonTooltipTarget);

            this.SetExpand(false, true);
            this.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// The item collapses before the mapper is cleared; in the other order an expanded item
        /// would hit SetExpand's null check and stay expanded.
        /// </summary>
        public void Unbind()
        {
            this.UITransform.VisibleSelf = false;

            this.SetExpand(false, true);

            this.expandButtonTooltip.Unbind(true);

            this.uiMapper = null;
            this.wrapperId = -1;
            this.notifIndex = -1;
            this.isRead = false;
            this.latestNotificationId = -1;
        }

        /// <summary>
        /// Called with the index to display, which is stored and used for every per-notification
        /// lookup below.
        /// </summary>
        public void Refresh(NotificationDataWrapper wrapper, int notificationIndex)
        {
            this.notifIndex = notificationIndex;
            // Read state for sorting and sound comes from the wrapper's status query with -1,
            // while the context tag below checks the notification at notificationIndex, so the two
            // can differ.
            this.isRead = wrapper.GetStatus(-1) == NotificationStatus.Read;
            this.latestNotificationId = wrapper.FindLatestNotificationId();
            this.expandButtonTooltipTarget.Title = wrapper.GetTitle(NotificationContext.Standard, notificationIndex);
            this.expandButtonTooltipTarget.Description = wrapper.GetDescription(NotificationContext.Standard, notificationIndex);

            this.focusButton.UITransform.VisibleSelf = wrapper.CanFocus(NotificationContext.Standard, notificationIndex);

            this.picto.Texture = wrapper.GetPicto(NotificationContext.Standard, this.notifIndex);
            // The picto is turned off when no texture is defined.
            this.picto.enabled = this.picto.TextureRef.IsDefined;

            // The count only shows for two or more notifications, though its text is always
            // updated.
            this.countLabel.UITransform.VisibleSelf = wrapper.NumberOfNotifications > 1;
            this.countLabel.Text = wrapper.NumberOfNotifications.ToString();

            this.expansion.Refresh(wrapper, notificationIndex);

            // Tags are cleared and rebuilt each refresh so a Read tag left from an earlier state
            // is dropped when the notification becomes unread.
            this.readTagListeners.ClearTags();
            if (this.isRead)
            {
                this.readTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Read);
            }
            this.readTagListeners.ApplyTags();

            this.contextReadTagListeners.ClearTags();
            if (wrapper[notificationIndex].NotificationStatus == NotificationStatus.Read)
            {
                this.contextReadTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Read);
            }
            this.contextReadTagListeners.ApplyTags();

            // Acknowledging is only possible when the expansion is fully Shown, not while it is
            // showing or hiding; Expansion_VisibilityChange keeps this up to date afterwards.
            this.acknowledgeButton.UITransform.InteractiveSelf = this.expansion.Visibility == UIAbstractShowable.VisibilityState.Shown;
        }

        /// <summary>
        /// Sound plays only when the requested state differs from the current one: FirstShow when
        /// expanding an unread item, Show when it is read, Hide when collapsing. With the same
        /// state, visibility is still updated so the instant flag can apply.
        /// </summary>
        public void SetExpand(bool expand, bool instant)
        {
            if (this.IsExpanded != expand)
            {
                if (this.uiMapper == null)
                {
                    return;
                }

                AudioController audioController = this.uiMapper.AudioController;
                audioController.TryTriggerEvent(expand ? (this.isRead ? AudioEvent.Notification.Show : AudioEvent.Notification.FirstShow) : AudioEvent.Notification.Hide);
            }

            this.expansion.UpdateVisibility(expand, instant);
        }

        /// <summary>
        /// Left and right are independent, so both, one or neither tag may be applied; instant is
        /// passed through to the style update.
        /// </summary>
        public void SetTags(bool isLeft, bool isRight, bool instant)
        {
            this.leftRightTagsListeners.ClearTags();
            if (isLeft)
            {
                this.leftRightTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Left);
            }
            if (isRight)
            {
                this.leftRightTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Right);
            }
            this.leftRightTagsListeners.ApplyTags(instant);
        }

        /// <summary>
        /// Unread items sort before read ones. Within the same read state the comparison is negated
        /// so larger ids come first: unread items with ids 5 and 9 sort as 9, then 5.
        /// </summary>
        int System.IComparable<NotificationBanner_Item>.CompareTo(NotificationBanner_Item other)
        {
            if (this.isRead == other.isRead)
            {
                return -this.latestNotificationId.CompareTo(other.latestNotificationId);
            }

            return this.isRead ? 1 : -1;
        }

        /// <summary>
        /// Child controls are loaded before the base load and get their handlers after it; the tag
        /// listeners are reloaded last. Unload undoes the steps in reverse.
        /// </summary>
        protected override void Load()
        {
            this.expandButton.LoadIfNecessary();
            this.acknowledgeButton.LoadIfNecessary();
            this.focusButton.LoadIfNecessary();
            this.nextButton.LoadIfNecessary();
            this.previousButton.LoadIfNecessary();
            this.expansion.LoadIfNecessary();

            base.Load();

            this.expandButton.LeftClick += this.ExpandToggle_LeftClick;
            this.acknowledgeButton.LeftClick += this.AcknowledgeButton_LeftClick;
            this.focusButton.LeftClick += this.FocusButton_LeftClick;
            this.nextButton.LeftClick += this.NextButton_LeftClick;
            this.previousButton.LeftClick += this.PreviousButton_LeftClick;
            this.expansion.VisibilityChange += this.Expansion_VisibilityChange;
            this.UITransform.VisibleGloballyChange += this.UITransform_VisibleGloballyChange;

            this.leftRightTagsListeners.Reload();

            this.readTagListeners.Reload();
            this.contextReadTagListeners.Reload();
        }

        protected override void Unload()
        {
            this.contextReadTagListeners.Unload();
            this.readTagListeners.Unload();

            this.leftRightTagsListeners.Unload();

            this.UITransform.VisibleGloballyChange -= this.UITransform_VisibleGloballyChange;

            this.expandButton.LeftClick -= this.ExpandToggle_LeftClick;
            this.acknowledgeButton.LeftClick -= this.AcknowledgeButton_LeftClick;
            this.focusButton.LeftClick -= this.FocusButton_LeftClick;
            this.nextButton.LeftClick -= this.NextButton_LeftClick;
            this.previousButton.LeftClick -= this.PreviousButton_LeftClick;
            this.expansion.VisibilityChange -= this.Expansion_VisibilityChange;

            base.Unload();
        }

        private void ExpandToggle_LeftClick(IUIButton source)
        {
            this.Listener?.OnExpandRequested(this);
        }

        private void PreviousButton_LeftClick(IUIButton source)
        {
            this.Listener?.OnPreviousNotifRequested(this);
        }

        private void NextButton_LeftClick(IUIButton source)
        {
            this.Listener?.OnNextNotifRequested(this);
        }

        private void FocusButton_LeftClick(IUIButton source)
        {
            this.Listener?.OnFocusRequested(this);
        }

        private void AcknowledgeButton_LeftClick(IUIButton source)
        {
            this.Listener?.OnAcknowledgementRequested(this);
        }

        /// <summary>
        /// Ignored until both this item and its expansion are loaded.
        /// </summary>
        private void UITransform_VisibleGloballyChange(bool currentlyVisible)
        {
            if (!this.Loaded || !this.expansion.Loaded)
            {
                return;
            }

            if (currentlyVisible)
            {
                // We are toggling visibility so that triggers will trigger again if needed
                bool isExpanded = this.IsExpanded;
                // Both calls are instant, so the expansion ends in the state it had before, with
                // no visible animation.
                this.expansion.UpdateVisibility(!isExpanded, true);
                this.expansion.UpdateVisibility(isExpanded, true);
            }
        }

        /// <summary>
        /// The listener hears only about Shown and Hidden; intermediate states just keep the
        /// acknowledge button disabled.
        /// </summary>
        private void Expansion_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
        {
            this.acknowledgeButton.UITransform.InteractiveSelf = newVisibility == UIAbstractShowable.VisibilityState.Shown;

            switch (newVisibility)
            {
                case UIAbstractShowable.VisibilityState.Shown:
                    this.Listener?.OnExpandCompleted(this, true);
                    break;
                case UIAbstractShowable.VisibilityState.Hidden:
                    this.Listener?.OnExpandCompleted(this, false);
                    break;
            }
        }
    }
}
