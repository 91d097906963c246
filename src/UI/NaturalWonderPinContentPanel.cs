using UnityEngine;

using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// The <b>NaturalWonderPinContentPanel</b> class defines a panel that displays some content about a <see cref="NaturalWonderPin"/>.
    /// </summary>
    public class NaturalWonderPinContentPanel : UIPanel
    {
        /// <summary>
        /// Gets the associated <see cref="NaturalWonderPin"/>, if any, <see langword="null"/> otherwise.
        /// </summary>
        public NaturalWonderPin AttachedPin
        {
            get
            {
                return this.attachedPin;
            }
        }

        /// <summary>
        /// Binds the presentation information to the panel.
        /// </summary>
        /// <param name="naturalWonderDefinition">The <see cref="T:NaturalWonderDefinition"/> to bind.</param>
        public void Bind(NaturalWonderDefinition naturalWonderDefinition)
        {
            // When no UI mapper exists, the labels keep their current text, which is empty after
            // Unbind.
            var uIMapper = Utils.DataUtils.GetUIMapper(naturalWonderDefinition.Name);
            if (uIMapper != null)
            {
                this.title.Text = uIMapper.Title;
                this.description.Text = uIMapper.Description;
            }
        }

        /// <summary>
        /// Unbinds the presentation information from the current <see cref="T:NaturalWonderDefinition"/>.
        /// </summary>
        public void Unbind()
        {
            // This clears only the panel's side of the link. DetachIfNecessary clears the pin's
            // side before calling it.
            this.attachedPin = null;

            this.title.Text = string.Empty;
            this.description.Text = string.Empty;

            // The height animation range collapses to zero, so a later show must set it again.
            this.uiAnimationHeightItem.SetMin(0f);
            this.uiAnimationHeightItem.SetMax(0f);
        }

        /// <summary>
        /// Attaches a pin to the content panel and shows it.
        /// </summary>
        /// <param name="pin">Pin to attach.</param>
        public void AttachTo(NaturalWonderPin pin)
        {
            // Any previous pin is detached instantly, including this same pin, so at most one pin
            // is ever attached.
            this.DetachIfNecessary(true);

            this.attachedPin = pin;
            // The pin is linked before Extend, so its SpecificUpdate already sizes the group to
            // the panel.
            this.attachedPin.SetAttachedContentPanel(this);

            // The panel is reparented under the pin group so it moves with the pin on the map.
            this.transform.SetParent(pin.PinGroup.transform);

            this.Bind(pin.NaturalWonderDefinition);

            this.attachedPin.Extend(true, false);
            // Making the pin the last sibling draws it above neighbouring pins while its panel is
            // open.
            this.attachedPin.UITransform.transform.SetAsLastSibling();

            // Show runs after Bind, so OnBeginShow measures the content table with the new title
            // and description.
            this.Show(false);
        }

        /// <summary>
        /// Detaches any pin attached and hides the panel.
        /// </summary>
        public void DetachIfNecessary(bool instant = false)
        {
            var pin = this.attachedPin;

            // Hiding starts first; OnEndHide unbinds again once the hide completes.
            this.Hide(instant);

            if (pin != null)
            {
                // The pin is minimized while the link still exists, then the link is cleared on
                // both sides.
                pin.Extend(false, instant);

                pin.SetAttachedContentPanel(null);
                this.attachedPin = null;
                this.Unbind();
            }
        }

        /// <summary>
        /// Returns true if this panel is attached to the given pin, false otherwise.
        /// </summary>
        public bool IsAttachedTo(NaturalWonderPin pin)
        {
            if (this.attachedPin == null)
                return false;

            // Pins are compared by simulation entity GUID, not by reference.
            return this.attachedPin.PresentationInfo.SimulationEntityGUID == pin.PresentationInfo.SimulationEntityGUID;
        }

        /// <summary>
        /// Loads the panel.
        /// </summary>
        protected override void Load()
        {
            this.dismissButton.LoadIfNecessary();

            base.Load();

            // Subscribe events
            this.dismissButton.LeftClick += DismissButton_LeftClick;
            this.dismissButton.RightClick += DismissButton_RightClick;

            // Find animations
            this.uiAnimationHeightItem = AnimationUtils.FindItem<UIAnimationHeightItem>(this);
        }

        /// <summary>
        /// Unloads the resources.
        /// </summary>
        protected override void Unload()
        {
            // Unsubscribe events
            this.dismissButton.LeftClick -= DismissButton_LeftClick;
            this.dismissButton.RightClick -= DismissButton_RightClick;

            this.uiAnimationHeightItem = null;

            base.Unload();
        }

        /// <summary>
        /// This method is called when a show routine is beginning to be executed.
        /// </summary>
        /// <param name="instant">If the show process is instantaneous or not.</param>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            this.uiAnimationHeightItem.SetMin(0f);
            // The maximum height is the content table's height at show time, so the content must
            // be bound before Show.
            this.uiAnimationHeightItem.SetMax(this.contentTable.Height);
        }

        /// <summary>
        /// This method is called when a hide routine has ended.
        /// </summary>
        /// <param name="instant">If the hide process is instantaneous or not.</param>
        protected override void OnEndHide(bool instant)
        {
            this.Unbind();

            base.OnEndHide(instant);
        }

        /// <summary>
        /// Called when the <see cref="dismissButton"/> is clicked on with left mouse button.
        /// </summary>
        /// <param name="button">The associated <see cref="IUIButton"/>.</param>
        private void DismissButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
        {
            // DismissPin runs before the detach, because the detach clears attachedPin.
            this.attachedPin.DismissPin();
            this.DetachIfNecessary(false);
        }

        /// <summary>
        /// Called when the <see cref="dismissButton"/> is clicked on with right mouse button.
        /// </summary>
        /// <param name="button">The associated <see cref="IUIButton"/>.</param>
        private void DismissButton_RightClick(Cyrotor.UI.Interactables.IUIButton button)
        {
            this.attachedPin.DismissPin();
            this.DetachIfNecessary(false);
        }

        #region Sub-objects

        /// <summary>
        /// The content transform.
        /// </summary>
        [SerializeField]
        private UITransform contentTable;

        /// <summary>
        /// The <see cref="UILabel"/> used to display the pin title.
        /// </summary>
        [SerializeField]
        private UILabel title;

        /// <summary>
        /// The <see cref="UILabel"/> displaying the pin description.
        /// </summary>
        [SerializeField]
        private UILabel description;

        /// <summary>
        /// The button used to dismiss the attached pin.
        /// </summary>
        [SerializeField]
        private SquircleButton dismissButton;

        #endregion

        #region Misc variables

        /// <summary>
        /// Stores the associated <see cref="UIAnimationHeightItem"/>.
        /// </summary>
        private UIAnimationHeightItem uiAnimationHeightItem;

        /// <summary>
        /// Stores the associated <see cref="NaturalWonderPin"/>.
        /// </summary>
        private NaturalWonderPin attachedPin;

        #endregion
    }
}
