/*
 * Button form of the battle action item. After the base binding it shows the mapper's picto image
 * and title, and unbinding blanks them. Load loads the button before the base load and subscribes
 * to its left click, and Unload unsubscribes. Each click first reports the stamp to the tutorial
 * controller, then raises LeftClick.
 */
using System;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleActionItem_Button : BattleActionItem
	{
		#region Event

		public event Action LeftClick;

		#endregion
		#region Properties

		protected override UITransform InteractableTransform => this.button.UITransform;

		#endregion
		#region Fields - Serialized

		[UnityEngine.Header("Button")]
		[UnityEngine.SerializeField]
		private UIButton button;

		[UnityEngine.SerializeField]
		private UIAbstractImage icon;

		[UnityEngine.SerializeField]
		private UILabel label;

		#endregion
		#region Methods

		public void EnableButton(bool enabled)
        {
            // The button's state is reset only when disabling; enabling just turns the component
            // back on.
            if (!enabled)
            {
				this.button.ResetState();
			}
			this.button.enabled = enabled;
        }

		public override void Bind<TFailures>(UIBattleActionsType uiBattleArmyActionsType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All, TFailures ignoredFailureFlags = default(TFailures), TFailures hidingFailureFlags = default(TFailures))
        {
			base.Bind(uiBattleArmyActionsType, tooltipClass, tooltipAutofillProfile, ignoredFailureFlags, hidingFailureFlags);

			// The icon is used without a null check, unlike the optional label. Without a mapper
			// it falls back to no texture.
			this.icon.Texture = UIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			if (this.label != null)
            {
				// Without a mapper the label shows error text that names the action type.
				this.label.Text = UIMapper?.Title ?? TextUtils.ErrorText($"Missing UIMapper for UIBattleActionsType: '{uiBattleArmyActionsType.ToString()}'.");
			}
		}

		public override void Unbind()
        {
			this.icon.Texture = UITexture.None;
			if (this.label != null)
            {
				this.label.Text = string.Empty;
			}

			// Visuals are cleared before the base unbind, which is what drops the mapper.
			base.Unbind();
        }

		protected override void Load()
        {
			// The button is loaded before the base load, since InteractableTransform reads the
			// button's transform.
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
            // The tutorial controller sees the interaction before LeftClick subscribers run.
            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);

			LeftClick?.Invoke();
		}

		#endregion
	}
}
