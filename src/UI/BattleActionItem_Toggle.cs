/*
 * Toggle form of the battle action item. The icon and label are optional, and after the base
 * binding they show the mapper's picto and title. Load loads the toggle before the base load and
 * subscribes to its Switch event. Each switch reports the stamp to the tutorial controller, then
 * raises Switch with the new state. SetState and Toggle_Switch are virtual, and the fields are
 * protected, so subclasses can follow state changes.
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
	public class BattleActionItem_Toggle : BattleActionItem
	{
		#region Event
		
		public event Action<bool> Switch;

		#endregion
		#region Properties

		protected override UITransform InteractableTransform => this.toggle.UITransform;

		#endregion
		#region Fields - Serialized

		[UnityEngine.Header("Toggle")]
		[UnityEngine.SerializeField]
		protected UIToggle toggle;

		[UnityEngine.SerializeField]
		protected UIAbstractImage icon;

		[UnityEngine.SerializeField]
		protected UILabel label;

		#endregion
		#region Methods

		public override void Bind<TFailures>(UIBattleActionsType uiBattleArmyActionsType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All, TFailures ignoredFailureFlags = default(TFailures), TFailures hidingFailureFlags = default(TFailures))
        {
			base.Bind(uiBattleArmyActionsType, tooltipClass, tooltipAutofillProfile, ignoredFailureFlags, hidingFailureFlags);

			// Both visuals are null-checked, so a toggle may be laid out without an icon or label.
			if (this.icon != null)
            {
				this.icon.Texture = UIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			}

			if (this.label != null)
            {
				// Without a mapper the label shows error text that names the action type.
				this.label.Text = UIMapper?.Title ?? TextUtils.ErrorText($"Missing UIMapper for UIBattleActionsType: '{uiBattleArmyActionsType.ToString()}'.");
			}
		}

		public override void Unbind()
        {
			if (this.icon != null)
            {
				this.icon.Texture = UITexture.None;
			}

			if (this.label != null)
            {
				this.label.Text = string.Empty;
			}

			base.Unbind();
        }

		public virtual void SetState(bool value)
		{
			// Writes the toggle state directly; subclasses override this to react to the change.
			this.toggle.State = value;
		}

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

		protected virtual void Toggle_Switch(IUIToggle obj, bool state)
        {
			// The tutorial controller is notified before Switch subscribers receive the state.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);

			this.Switch?.Invoke(state);
		}

		#endregion
	}
}
