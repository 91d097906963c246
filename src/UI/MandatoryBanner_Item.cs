/*
 * A pooled view for one mandatory. Bind records the mandatory's type, id and priority, sets the
 * icon, plays an activation sound and sets tutorial tags. Refresh updates the tooltip and count,
 * and Unbind resets the fields to null and -1. A click looks the mandatory up again by its stored
 * id and asks the controller to activate it by type. Items compare by priority, so sorted lists of
 * them run in ascending priority.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryBanner_Item : UIShowable, IComparable<MandatoryBanner_Item>
    {
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage picto;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel countLabel;

        [SerializeField]
        private UIButton button;

        [SerializeField]
        private UITooltip tooltip;

        /// <summary>
        /// The component whose stamp carries the tutorial tags of the item.
        /// </summary>
        [SerializeField]
        private UIComponent Stamps;

        /// <summary>
        /// Null while unbound; owners compare it with a mandatory's runtime type to decide whether
        /// an item can be reused.
        /// </summary>
        private Type mandatoryType;

        /// <summary>
        /// Type of bound mandatory.
        /// </summary>
        public Type MandatoryType
        {
            get
            {
                return this.mandatoryType;
            }
        }

        /// <summary>
        /// Id of bound mandatory.
        /// </summary>
        private int mandatoryId = -1;

        /// <summary>
        /// Priority of bound mandatory.
        /// </summary>
        private int priority = -1;

        /// <summary>
        /// Adjust `MandatoryType` to the type of bound mandatory.
        /// </summary>
        public void Bind(Mandatory mandatory)
        {
            this.mandatoryType = mandatory.GetType();
            this.mandatoryId = mandatory.Id;
            this.priority = mandatory.Priority;

            this.picto.Texture = mandatory.GetPicto();

            // No sound plays when the mandatory has no UI mapper. The high-priority event is
            // chosen when the mandatory reports itself as highest priority.
            mandatory.MandatoryUIMapper?.AudioController.TryTriggerEvent(mandatory.IsHighestPriority ? AudioEvent.Mandatory.ActivateHighPrio : AudioEvent.Mandatory.Activate);

            // Tags are left untouched when the stamp is not loaded; otherwise they are reset on
            // every bind.
            if (Stamps.Stamp.IsLoaded)
            {
                Stamps.Stamp.ClearTags();

                if (mandatory is MandatoryNarrativeEventUnread)
                {
                    Stamps.Stamp.AddTag(TutorialTags.NarrativeEventPending);
                }
            }
        }

        /// <summary>
        /// Reset `MandatoryType`.
        /// </summary>
        public void Unbind()
        {
            this.mandatoryType = null;
            this.mandatoryId = -1;
            this.priority = -1;
        }

        /// <summary>
        /// If needed, update the view.
        /// </summary>
        public void Refresh(Mandatory mandatory)
        {
            this.tooltip.Message = mandatory.GetDescription();

            if (this.countLabel != null)
            {
                int count = mandatory.GetCount();
                // The label is shown only for counts above 1: a count of 1 hides it, and 3 shows
                // "3". The text is written either way.
                this.countLabel.UITransform.VisibleSelf = count > 1;
                this.countLabel.Text = count.ToString();
            }
        }

        /// <summary>
        /// Called from Center item OnClick event, or <See cref="MandatoryBanner"/>'s input controls.
        /// </summary>
        public void Activate()
        {
            WindowsUtils.MandatoriesController.Activate(this.mandatoryType);
        }

        #region IComparable

        int IComparable<MandatoryBanner_Item>.CompareTo(MandatoryBanner_Item other)
        {
            // Unbound items keep priority -1 and therefore sort before any bound item with a
            // non-negative priority.
            return this.priority.CompareTo(other.priority);
        }

        #endregion

        #region Controls

        protected override void Load()
        {
            button.LoadIfNecessary();

            base.Load();

            this.button.LeftClick += Button_LeftClick;
        }
        protected override void Unload()
        {
            this.button.LeftClick -= Button_LeftClick;

            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // The item accepts input only from the start of showing until hiding begins.
            UITransform.InteractiveSelf = true;
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            UITransform.InteractiveSelf = false;
        }

        private void Button_LeftClick(IUIButton source)
        {
            IMandatoriesController mandatoriesController = WindowsUtils.MandatoriesController;

            // The lookup uses the id captured at bind time, so the click acts on the current state
            // of that mandatory, and it is ignored once the mandatory is no longer active.
            Mandatory mandatory = mandatoriesController.FindMandatory(this.mandatoryId);

            if (!mandatory.IsActive)
            {
                return;
            }

            mandatory.MandatoryUIMapper?.AudioController.TryTriggerEvent(AudioEvent.Mandatory.Action);

            // Activation is requested by type, the same path Activate uses.
            mandatoriesController.Activate(this.mandatoryType);
        }

        #endregion
    }
}
