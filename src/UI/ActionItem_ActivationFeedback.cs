/*
 * An action appendix that is hidden right after loading and is then shown or hidden by Refresh
 * depending on whether the action is activated.
 */
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.UI
{
    public class ActionItem_ActivationFeedback : UIComponent, IActionAppendix
    {
        protected override void Load()
        {
            base.Load();
            this.UITransform.VisibleSelf = false;
        }

        public void Refresh(bool isActivated)
        {
            this.UITransform.VisibleSelf = isActivated;
        }

        /// <summary>
        /// The explicit interface member forwards to the base LoadIfNecessary, which is how
        /// ActionItem.Load reaches it.
        /// </summary>
        void IActionAppendix.LoadIfNecessary()
        {
            base.LoadIfNecessary();
        }
    }
}
