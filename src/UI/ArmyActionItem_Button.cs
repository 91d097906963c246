/*
 * Button form of the army action item. It shows the action's pictogram and forwards each left
 * click to the tutorial controller and then to LeftClick subscribers. The button's transform is
 * the interactable used for interactivity and stamp tagging.
 */
using System;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.UI.Tooltips;
using Cyrotor.Mercury.Presentation;
using Utils = Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class ArmyActionItem_Button : ArmyActionItem
    {
        #region Events

        public event Action LeftClick;

        #endregion

        #region Fields

        /// <summary>
        /// Must be assigned in the inspector; Load, InteractableTransform and Button_LeftClick
        /// dereference it without checks.
        /// </summary>
        [Header("Button")]
        [SerializeField]
        private UIButton button = null;
        [SerializeField]
        private UIAbstractImage icon = null;

        #endregion

        #region Properties

        public UIButton Button
        {
            get
            {
                return this.button;
            }
        }

        protected override UITransform InteractableTransform
        {
            get
            {
                return this.button.UITransform;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// After the base bind has resolved UIMapper, sets the pictogram-sized icon, or None when
        /// no mapper exists.
        /// </summary>
        public override void Bind(ArmyActionType armyActionType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutoFillProfile = ActionItemTooltipAutoFill.All, Interop.ArmyActionFailureFlags ignoredFailureFlags = default, Interop.ArmyActionFailureFlags hidingFailureFlags = default)
        {
            // Base bind
            base.Bind(armyActionType, tooltipClass, tooltipAutoFillProfile, ignoredFailureFlags, hidingFailureFlags);

            // Setup icon
            this.icon.Texture = UIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Loads the button before base.Load because the base path may reach InteractableTransform.
        /// Subscribes only afterwards, mirroring the Unload order.
        /// </summary>
        protected override void Load()
        {
            this.button.LoadIfNecessary();

            base.Load();

            this.button.LeftClick += Button_LeftClick;
        }

        protected override void Unload()
        {
            this.button.LeftClick -= Button_LeftClick;

            base.Unload();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reports the interaction with this item's stamp to the tutorial before raising LeftClick,
        /// so tutorial steps see the click first.
        /// </summary>
        private void Button_LeftClick(IUIButton button)
        {
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
            LeftClick?.Invoke();
        }

        #endregion
    }
}
