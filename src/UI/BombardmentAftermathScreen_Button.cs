/*
 * A button bound to a BombardmentAftermathScreen_Controls value. Bind resolves that value's
 * UIMapper to set the picto and the tooltip title and description, using a white texture or error
 * text when there is no mapper. SetFailures puts failure messages in the tooltip and turns off
 * interaction. A click notifies the tutorial controller and then raises LeftClick.
 */
using System;

using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_Button : UIComponent
    {
        [SerializeField]
        private UIButton button;
        [SerializeField]
        private UIImage picto;
        [SerializeField]
        private UITooltip tooltip;

        [NonSerialized]
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        [NonSerialized]
        private BombardmentAftermathScreen_Controls controlValue;

        public event Action LeftClick;

        public void Bind(BombardmentAftermathScreen_Controls controlValue)
        {
            this.controlValue = controlValue;

            Cyrotor.UI.UIMapper controlUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.controlValue);

            // Without a mapper the picto falls back to a plain white texture.
            this.picto.Texture = controlUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;

            this.tooltipTarget.Title = controlUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            this.tooltipTarget.Description = controlUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for " + this.controlValue.GetType().Name + " value: '" + this.controlValue + "'");

            this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
        }

        public void Unbind()
        {
            this.controlValue = BombardmentAftermathScreen_Controls.None;

            this.picto.Texture = UITexture.White;

            this.tooltip.Unbind(true);
            this.tooltipTarget.Clear();
        }

        public void SetFailures(Cyrotor.Mercury.UI.Helpers.UIFailureFlags failureFlags)
        {
            this.tooltipTarget.Failures = FailureUtils.GenerateFailures(failureFlags).Translate();
            // Any failure flag makes the button non-interactive. Only None leaves it usable.
            this.UITransform.InteractiveSelf = failureFlags == UIFailureFlags.None;
        }

        protected override void Load()
        {
            this.button.LoadIfNecessary();

            base.Load();

            this.button.LeftClick += this.Button_LeftClick;
        }

        protected override void Unload()
        {
            this.button.LeftClick -= this.Button_LeftClick;

            base.Unload();
        }

        private void Button_LeftClick(IUIButton button)
        {
            // The tutorial controller is told about the interaction before LeftClick subscribers
            // run.
            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);

            this.LeftClick?.Invoke();
        }
    }
}
