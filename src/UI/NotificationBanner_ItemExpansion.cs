/*
 * Expanded panel of a notification banner item. Refresh fills the title, description, optional
 * context title, page counter, picto and artwork for one notification index of a wrapper. It also
 * keeps the height of its bottom group in step with the bottom content table, feeding each
 * measured height into the show and hide height animations when these exist.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.UI;
    using Cyrotor.UI.Layouts;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;

    public class NotificationBanner_ItemExpansion : UIShowable
    {
        [UnityEngine.SerializeField]
        private UIImage picto;
        [UnityEngine.SerializeField]
        private UIImage artwork;
        [UnityEngine.SerializeField]
        private UILabel title;
        [UnityEngine.SerializeField]
        private UILabel description;
        [UnityEngine.SerializeField]
        private UILabel contextTitle;
        [UnityEngine.SerializeField]
        private UITransform nextPreviousGroup;
        [UnityEngine.SerializeField]
        private UILabel contextsCount;
        [UnityEngine.SerializeField]
        private UITransform bottomGroup;
        [UnityEngine.SerializeField]
        private UITable1D bottomContentTable;

        public void Refresh(NotificationDataWrapper wrapper, int notificationIndex)
        {
            this.title.Text = wrapper.GetTitle(NotificationContext.Standard, notificationIndex);
            this.description.Text = wrapper.GetDescription(NotificationContext.Standard, notificationIndex);
            this.contextTitle.Text = wrapper.GetContextTitle(NotificationContext.Standard, notificationIndex);

            // A null or empty context title hides the label.
            this.contextTitle.UITransform.VisibleSelf = !string.IsNullOrEmpty(this.contextTitle.Text);

            // The page controls and counter only appear when the wrapper holds more than one
            // notification.
            this.nextPreviousGroup.UITransform.VisibleSelf = wrapper.NumberOfNotifications > 1;
            this.contextsCount.UITransform.VisibleSelf = wrapper.NumberOfNotifications > 1;
            // The counter is one-based: index 0 of 3 notifications is formatted as the ratio of 1
            // to 3.
            this.contextsCount.Text = FormatUtils.FormatRatio(notificationIndex + 1, wrapper.NumberOfNotifications);

            this.picto.Texture = wrapper.GetPicto(NotificationContext.Standard, notificationIndex);
            // Either image is disabled when its texture is not defined.
            this.picto.enabled = this.picto.TextureRef.IsDefined;

            this.artwork.Texture = wrapper.GetArtwork(NotificationContext.Standard, notificationIndex);
            this.artwork.enabled = this.artwork.TextureRef.IsDefined;
        }

        /// <summary>
        /// The table is loaded before the base load so its transform exists when the size handler
        /// is attached.
        /// </summary>
        protected override void Load()
        {
            this.bottomContentTable.LoadIfNecessary();

            base.Load();

            this.bottomContentTable.UITransform.PositionOrSizeChange += this.BottomContentTable_PositionOrSizeChange;
        }

        protected override void Unload()
        {
            this.bottomContentTable.UITransform.PositionOrSizeChange -= this.BottomContentTable_PositionOrSizeChange;

            base.Unload();
        }

        /// <summary>
        /// Only size changes matter. The new table height becomes the Max of the show animation's
        /// height item and the Min of the hide animation's, for the bottom group.
        /// </summary>
        private void BottomContentTable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                float height = this.bottomContentTable.UITransform.Height;

                bool animated = false;
                var showStretch = this.ShowAnimator?.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.bottomGroup);
                if (showStretch != null)
                {
                    showStretch.Max = height;
                    animated = true;
                }
                var hideStretch = this.HideAnimator?.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.bottomGroup);
                if (hideStretch != null)
                {
                    hideStretch.Min = height;
                    animated = true;
                }

                // The height is set directly when no animation item was found or the panel is
                // already Shown; while showing, hiding or hidden with an animation present, the
                // animator is left to drive it. Example: a table growing to 120 while Shown sets
                // the bottom group to 120 right away.
                if (!animated || this.Visibility == VisibilityState.Shown)
                {
                    this.bottomGroup.UITransform.Height = height;
                }
            }
        }
    }
}
