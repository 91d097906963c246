using UnityEngine;

using Cyrotor;
using Cyrotor.Graphics.Modifiers;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// The <b>NaturalWonderPin</b> class defines a natural wonder pin, which may optionally display some associated content.
    /// </summary>
    public class NaturalWonderPin : Pin<NaturalWonderInfo>
    {
        /// <summary>
        /// Gets the associated pin group.
        /// </summary>
        public UITransform PinGroup
        {
            get
            {
                return this.pinGroup;
            }
        }

        /// <summary>
        /// Gets the associated <see cref="NaturalWonderDefinition"/>.
        /// </summary>
        public NaturalWonderDefinition NaturalWonderDefinition
        {
            get
            {
                return this.naturalWonderDefinition;
            }
        }

        /// <summary>
        /// Gets or sets whether the collected animation has been already played or not.
        /// </summary>
        public bool HasPlayedCollectedAnimation
        {
            get
            {
                return this.hasPlayedCollectedAnimation;
            }
            set
            {
                this.hasPlayedCollectedAnimation = value;
            }
        }

        /// <summary>
        /// Gets whether this pins is attached to a <see cref="NaturalWonderPinContentPanel"/> or not.
        /// </summary>
        public bool IsAttachedToContentPanel
        {
            get
            {
                // The subset is set only between Bind and Unbind, so an unbound pin reports itself
                // as not attached even if a panel reference remains.
                if (this.naturalWonderPinsSubset == null)
                {
                    return false;
                }

                if (this.naturalWonderPinContentPanel == null)
                {
                    return false;
                }

                // The panel compares entity GUIDs, so a panel that has since moved to another
                // wonder reports false for this pin.
                return this.naturalWonderPinContentPanel.IsAttachedTo(this);
            }
        }

        /// <summary>
        /// Extends or Minimizes this pin.
        /// </summary>
        /// <param name="extend">Whether to extend or to minimize.</param>
        public void Extend(bool extend, bool instant = false)
        {
            // GetPinsConfig yields null until a pins config index has been assigned, so this
            // expects OnPinsConfigChanged to have run first.
            bool reducedSize = GetPinsConfig<NaturalWonderPinsConfig>().ReducedSize;
            // The blur is visible only while the pin is extended.
            this.blur.VisibleSelf = extend;

            if (extend)
            {
                // The icon's pivot Y anchor sits at 0% when extended and 50% when minimized, which
                // slides the icon between the two positions.
                this.iconMovingAnimator.AnimateTo(0f, instant);
                // Extending leaves the pin scale animator alone, because while attached the group
                // size is taken from the content panel in SpecificUpdate.
                this.iconScaleAnimator.AnimateTo(this.extendedIconScale, instant);
            }
            else
            {
                this.iconMovingAnimator.AnimateTo(0.5f, instant);
                // With ReducedSize on and minimizedScale at 0.66, a 100x100 pin group animates
                // down to 66x66. Without it, the scale returns to 1.
                this.scaleAnimator.AnimateTo(reducedSize ? this.minimizedScale : 1f, instant);
                this.iconScaleAnimator.AnimateTo(reducedSize ? this.minimizedScale : 1f, instant);
            }
        }

        /// <summary>
        /// Sets a <see cref="NaturalWonderPinContentPanel"/> as attached to this pin.
        /// </summary>
        /// <param name="naturalWonderPinContentPanel">The <see cref="NaturalWonderPinContentPanel"/> to attach.</param>
        public void SetAttachedContentPanel(NaturalWonderPinContentPanel naturalWonderPinContentPanel)
        {
            this.naturalWonderPinContentPanel = naturalWonderPinContentPanel;
        }

        /// <summary>
        /// Binds the presentation information to the pin.
        /// </summary>
        /// <param name="naturalWonderInfo">The <see cref="T:NaturalWonderInfo"/> to bind.</param>
        public override void Bind(NaturalWonderInfo naturalWonderInfo)
        {
            base.Bind(naturalWonderInfo);

            // The definition is looked up by name from the bound info. The pin's accessor returns
            // it to the content panel when the panel attaches.
            this.naturalWonderDefinition = Utils.GameUtils.GetDefinition<NaturalWonderDefinition>(naturalWonderInfo.NaturalWonderDefinitionName);
            // The subset comes from the PinsWindow. IsAttachedToContentPanel checks it first, so
            // attachment only counts while the pin is bound.
            this.naturalWonderPinsSubset = WindowsUtils.GetWindow<PinsWindow>().GetPinsSubset<NaturalWonderPinsSubset>();
        }

        /// <summary>
        /// Unbinds the presentation information from the current <see cref="T:NaturalWonderInfo"/>.
        /// </summary>
        public override void Unbind()
        {
            // Own state is cleared before base.Unbind, which resets PresentationInfo and the
            // config index.
            this.naturalWonderDefinition = null;
            this.naturalWonderPinsSubset = null;

            // Resetting the flag lets a pin that is later rebound to another wonder play the
            // collected animation again.
            this.HasPlayedCollectedAnimation = false;

            base.Unbind();
        }

        /// <summary>
        /// Returns if the pin is bound to this specific transient information.
        /// </summary>
        /// <param name="presentationInfo">The <see cref="T:NaturalWonderInfo"/> to test.</param>
        public override bool IsBoundTo(NaturalWonderInfo presentationInfo)
        {
            // Pins are matched by simulation entity GUID, not by reference, so a refreshed copy of
            // the same info still counts as bound.
            return this.PresentationInfo.SimulationEntityGUID == presentationInfo.SimulationEntityGUID;
        }

        /// <summary>
        /// Dismisses this presentation pin.
        /// </summary>
        public void DismissPin()
        {
            // An order is posted only if a discovery notification for this wonder is currently
            // present. Otherwise nothing happens.
            this.SetNotificationStatus(NotificationStatus.Dismissed);
        }

        /// <summary>
        /// Loads the resources.
        /// </summary>
        protected override void Load()
        {
            // Child components are loaded before base.Load so the subscriptions and animator setup
            // below can use them.
            this.naturalWonderButton.LoadIfNecessary();
            this.pinMaterialModifier.LoadIfNecessary();
            this.icon.LoadIfNecessary();

            base.Load();

            // Subscribe to the button clicks
            this.naturalWonderButton.RightClick += this.NaturalWonderButton_RightClick;

            // Initialize the animators
            this.pinAlphaAnimator.Load(() => this.pinMaterialModifier.GetAlpha(), (float x) => this.pinMaterialModifier.SetAlpha(x));
            // This animator drives the icon's pivot Y anchor as a percentage, which Extend moves
            // between 0 and 0.5.
            this.iconMovingAnimator.Load(() => this.iconTransform.PivotYAnchor.Percent, (float x) => this.iconTransform.PivotYAnchor = this.iconTransform.PivotYAnchor.SetPercent(x));
            // The scale animators write into plain fields. SpecificUpdate turns those fields into
            // sizes each frame.
            this.scaleAnimator.Load(() => this.currentScale, (float x) => this.currentScale = x);
            this.iconScaleAnimator.Load(() => this.currentIconScale, (float x) => this.currentIconScale = x);

            // Find initial sizes
            this.initialPinGroupWidthHeight = this.PinGroup.WidthHeight;
            // Sizes are captured once at load as the base that the scales multiply. Unload zeroes
            // them again.
            this.initialIconWidthHeight = this.icon.UITransform.WidthHeight;
        }

        /// <summary>
        /// Unloads the resources.
        /// </summary>
        protected override void Unload()
        {
            // Unsubscribe to the button clicks
            this.naturalWonderButton.RightClick -= this.NaturalWonderButton_RightClick;

            this.pinAlphaAnimator.Unload();
            this.iconMovingAnimator.Unload();
            this.scaleAnimator.Unload();
            this.iconScaleAnimator.Unload();

            this.initialPinGroupWidthHeight = Vector2.zero;
            this.initialIconWidthHeight = Vector2.zero;

            base.Unload();
        }

        /// <summary>
        /// The class-specific update method.
        /// </summary>
        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            // Update all animators
            this.pinAlphaAnimator.SpecificUpdate();
            // Animators advance before the sizes are applied, so the applied sizes use this
            // frame's values.
            this.iconMovingAnimator.SpecificUpdate();
            this.scaleAnimator.SpecificUpdate();
            this.iconScaleAnimator.SpecificUpdate();

            // Apply animation results to sizes
            this.PinGroup.WidthHeight = this.IsAttachedToContentPanel ? this.naturalWonderPinContentPanel.UITransform.WidthHeight : this.initialPinGroupWidthHeight * this.currentScale;
            // While attached, the pin group takes the content panel's size; otherwise it is the
            // load-time size times currentScale.
            this.icon.UITransform.WidthHeight = this.initialIconWidthHeight * this.currentIconScale;
            // The pin's own height follows the group, so the layout grows with an attached panel.
            this.UITransform.Height = this.PinGroup.Height;
        }

        /// <summary>
        /// This method is called when a show routine is beginning to be executed.
        /// </summary>
        /// <param name="instant">If the show process is instantaneous or not.</param>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // The refresh is instant on show so the pin appears at its configured scale rather
            // than animating from the previous one.
            this.RefreshPinState(true);
            // Showing the pin marks its discovery notification as Opened.
            this.SetNotificationStatus(NotificationStatus.Opened);
        }

        /// <summary>
        /// This method is called when a hide routine has ended.
        /// </summary>
        /// <param name="instant">If the hide process is instantaneous or not.</param>
        protected override void OnEndHide(bool instant)
        {
            // Force minimization
            this.Extend(false, true);

            // Reset sizes
            this.UITransform.WidthHeight = this.initialPinGroupWidthHeight;
            // Extend(false, true) has just snapped currentScale, so the group is reset to the
            // scale the current config implies.
            this.icon.UITransform.WidthHeight = this.initialIconWidthHeight;
            this.PinGroup.WidthHeight = this.initialPinGroupWidthHeight * this.currentScale;

            base.OnEndHide(instant);
        }

        /// <summary>
        /// Refreshes the UI.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            // Refresh this pin's state from presentation information
            this.RefreshPinState();
        }

        /// <summary>
        /// Refreshes the current <see cref="T:NaturalWonderPin"/> state, from its associated <see cref="T:NaturalWonderInfo"/>.
        /// </summary>
        /// <param name="instant">Whether the transition should be instantaneous.</param>
        private void RefreshPinState(bool instant = false)
        {
            // While a content panel is attached, the panel dictates the size and config changes do
            // not rescale the pin.
            if (this.IsAttachedToContentPanel)
            {
                return;
            }

            // The cast gives null if the current config is not a NaturalWonderPinsConfig.
            NaturalWonderPinsConfig naturalWonderPinConfig = (this.PinsConfig as NaturalWonderPinsConfig);

            bool reducedSize = naturalWonderPinConfig.ReducedSize;
            this.scaleAnimator.AnimateTo(reducedSize ? this.minimizedScale : 1f, instant);
            this.iconScaleAnimator.AnimateTo(reducedSize ? this.minimizedScale : 1f, instant);
        }

        /// <summary>
        /// Tries to find the notification id of the <see cref="NaturalWonderDiscoveredNotificationData"/> notification for the current <see cref="NaturalWonderInfo"/>.
        /// </summary>
        /// <param name="notificationID">When returning, the notification's id or -1 if not found.</param>
        /// <returns>Returns true if the notification is found, false otherwise.</returns>
        private bool TryGetNotificationID(out int notificationID)
        {
            // This is a linear scan over the notification banner snapshot, run each time a status
            // is set.
            var notifications = Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;

            notificationID = -1;

            for (int i = 0; i < notifications.Count; ++i)
            {
                // Notifications of other data types are skipped by the failing cast.
                var notification = notifications[i] as Notification<NaturalWonderDiscoveredNotificationData>;
                if (notification == null)
                {
                    continue;
                }

                if (this.PresentationInfo.SimulationEntityGUID == notification.Data.NaturalWonderGUID)
                {
                    // The first matching notification wins, so only one status change is posted
                    // even if several match.
                    notificationID = notification.NotificationId;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the notification from the snapshot and sets its status.
        /// </summary>
        /// <param name="notificationStatus">The new notification status.</param>
        private void SetNotificationStatus(NotificationStatus notificationStatus)
        {
            int notificationId = -1;
            if (this.TryGetNotificationID(out notificationId))
            {
                // The status change is posted as an order to the sandbox rather than applied to
                // the snapshot here.
                SandboxManager.PostOrder(new OrderChangeNotificationStatus { NotificationId = notificationId, NewStatus = notificationStatus });
            }
        }

        /// <summary>
        /// Called when the user right clicks on the <see cref="naturalWonderButton"/>.
        /// </summary>
        /// <param name="button">The associated <see cref="IUIButton"/>.</param>
        private void NaturalWonderButton_RightClick(Cyrotor.UI.Interactables.IUIButton button)
        {
            this.DismissPin();
        }

        #region Sub-objects

        /// <summary>
        /// The <see cref="UITransform"/> used as a pin.
        /// </summary>
        [SerializeField]
        private UITransform pinGroup;

        /// <summary>
        /// The <see cref="UITransform"/> used as a pin icon.
        /// </summary>
        [SerializeField]
        private UITransform iconTransform;

        /// <summary>
        /// The natural wonder icon.
        /// </summary>
        [SerializeField]
        private UIImage icon;

        /// <summary>
        /// The <see cref="UIButton"/> of the natural wonder; right-clicking it dismisses the pin.
        /// </summary>
        [SerializeField]
        private UIButton naturalWonderButton;

        /// <summary>
        /// The <see cref="UIMaterialModifier"/> used to modify the visuals of this natural wonder pin.
        /// </summary>
        [SerializeField]
        private UIMaterialModifier pinMaterialModifier;

        /// <summary>
        /// The blur shown while the pin is extended.
        /// </summary>
        [SerializeField]
        private UITransform blur;

        #endregion

        #region Animations
        
        /// <summary>
        /// The scale to be applied when the pin is not extended, if <see cref="PinsConfig.ReducedSize"/> is true.
        /// </summary>
        [Header("Animations")]
        [SerializeField]
        private float minimizedScale = 0.66f;

        /// <summary>
        /// The scale to apply to the pin's icon when extended.
        /// </summary>
        [SerializeField]
        private float extendedIconScale = 1.5f;

        /// <summary>
        /// The <see cref="FuzzyFloatAnimator"/> used to perform alpha transitions on the pin.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator pinAlphaAnimator = new FuzzyFloatAnimator();

        /// <summary>
        /// The <see cref="FuzzyFloatAnimator"/> used to perform pin's icon moving animations, when the pin extends/minimize.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator iconMovingAnimator = new FuzzyFloatAnimator();

        /// <summary>
        /// The <see cref="FuzzyFloatAnimator"/> used for scale transition on this <see cref="NaturalWonderPin"/>, between two <see cref="PinsConfig"/>.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator scaleAnimator = new FuzzyFloatAnimator();

        /// <summary>
        /// The <see cref="FuzzyFloatAnimator"/> used for scale transition on this <see cref="NaturalWonderPin"/>'s icon, between two <see cref="PinsConfig"/>.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator iconScaleAnimator = new FuzzyFloatAnimator();

        /// <summary>
        /// The current scale of this <see cref="NaturalWonderPin"/>, during its scale transitions.
        /// </summary>
        private float currentScale = 1f;

        /// <summary>
        /// The current scale of this <see cref="NaturalWonderPin"/>'s icon, during its scale transitions.
        /// </summary>
        private float currentIconScale = 1f;

        /// <summary>
        /// The initial width and height of the <see cref="icon"/>, stored during loading.
        /// </summary>
        private Vector2 initialIconWidthHeight = Vector2.zero;

        /// <summary>
        /// The initial width and height of the <see cref="PinGroup"/>, stored during loading.
        /// </summary>
        private Vector2 initialPinGroupWidthHeight = Vector2.zero;
        
        #endregion

        #region Misc variables

        /// <summary>
        /// The associated <see cref="NaturalWonderDefinition"/>.
        /// </summary>
        private NaturalWonderDefinition naturalWonderDefinition;

        /// <summary>
        /// The <see cref="PinsSubset_Old{TInfo}"/> this <see cref="NaturalWonderPin"/> belongs to.
        /// </summary>
        private NaturalWonderPinsSubset naturalWonderPinsSubset;
        
        /// <summary>
        /// Stores whether the CollectedPinAnimation has been played yet or not.
        /// </summary>
        private bool hasPlayedCollectedAnimation;

        /// <summary>
        /// Stores the associated <see cref="NaturalWonderPinContentPanel"/> this pin is attached to right now.
        /// </summary>
        private NaturalWonderPinContentPanel naturalWonderPinContentPanel;

        #endregion
    }
}
