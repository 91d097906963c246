/*
 * Selectable entry for an available forward trade road. Bind stores the road info, binds the
 * resource companion and refreshes. The refresh tags the companion as bought when a failure flag
 * says so, and fills the background with the seller empire's gradient. Toggle switches are
 * forwarded through the Switch event with this item as sender, and State reads or sets the toggle
 * directly.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using System;
using UnityEngine;
using StaticString = Cyrotor.StaticString;

namespace Cyrotor.Mercury.UI
{
    public class ForwardTradeRoadItem : UIComponent, ITradeRoadPanelHolder
    {
        #region Fields
        [SerializeField]
        private ResourcePinCompagnon compagnon = null;
        [SerializeField]
        private Cyrotor.UI.Renderers.UIAbstractImage empireBackground = null;
        [SerializeField]
        private Cyrotor.UI.Interactables.UIToggle toggle = null;

        /// <summary>
        /// Held by value; Unbind resets it to default.
        /// </summary>
        private AvailableTradeRoadInfo forwardTradeRoadInfo = default(AvailableTradeRoadInfo);
        #endregion

        #region Events
        public event Action<ForwardTradeRoadItem, bool> Switch;
        #endregion

        #region Properties
        public Transform UnityTransform => this.transform;
        public AvailableTradeRoadInfo PresentationInfo => this.forwardTradeRoadInfo;
        public bool State
        {
            get
            {
                return this.toggle.State;
            }
            set
            {
                this.toggle.State = value;
            }
        }
        #endregion

        #region Methods
        public void Bind(AvailableTradeRoadInfo forwardTradeRoadInfo)
        {
            this.forwardTradeRoadInfo = forwardTradeRoadInfo;
            this.compagnon.Bind(this.forwardTradeRoadInfo.Resource);
            this.Refresh();
        }

        public void Unbind()
        {
            this.compagnon.Unbind();
            this.forwardTradeRoadInfo = default(AvailableTradeRoadInfo);
        }

        /// <summary>
        /// The toggle is loaded before base.Load and the handler is attached after it; Unload
        /// detaches the handler before base.Unload.
        /// </summary>
        protected override void Load()
        {
            this.toggle.LoadIfNecessary();

            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;

            base.Unload();
        }

        private void Refresh()
        {
            this.compagnon.Refresh();
            // Counts as bought when either failure flag is set: the target resource is already
            // available, or a resource of the same type is already forwarded. Otherwise
            // StaticString.Empty is passed as the style tag.
            bool isBought = (this.forwardTradeRoadInfo.FailureFlags & TradeRoadFailureFlags.TargetResourceAlreadyAvailable) != 0 ||
                        (this.forwardTradeRoadInfo.FailureFlags & TradeRoadFailureFlags.SameResourceTypeAlreadyForward) != 0;
            this.compagnon.RefreshStyleTag(isBought ? UI.Helpers.StyleAdditionalTagsIdentifiers.Bought : StaticString.Empty);
            Utils.GameUtils.FillEmpireGradient(this.forwardTradeRoadInfo.SellerIndex, this.empireBackground.Gradient);
        }

        /// <summary>
        /// Re-raises the switch with this item as sender, so listeners know which entry changed.
        /// </summary>
        private void Toggle_Switch(Cyrotor.UI.Interactables.IUIToggle toggle, bool state)
        {
            Switch?.Invoke(this, state);
        }
        #endregion
    }
}
