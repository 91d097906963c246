/*
 * Binds an action item to a battle action type and keeps its tutorial stamp tags current. Binding
 * resolves the UI mapper for the type, then passes the type name and mapper to the base binding,
 * with the failure flags converted to 64-bit masks. Subclasses supply the transform whose
 * interactive flag drives the stamp tags. Unbind clears the stamp tags before the base unbind,
 * then resets the mapper and type.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class BattleActionItem : ActionItem
	{
		#region Properties

		protected abstract UITransform InteractableTransform { get; }

		public UIMapper UIMapper => this.uiMapper;

		protected override TitleAndDescription BaseTooltipTarget => TooltipTarget;

		#endregion
		#region Fields - Serialized

		[NonSerialized]
		public readonly TitleAndDescription TooltipTarget = new TitleAndDescription();

		/// <summary>
		/// Stays None while unbound; RefreshStamp reads it to build the action-type tag.
		/// </summary>
		private UIBattleActionsType uiBattleArmyActionsType = UIBattleActionsType.None;
		private UIMapper uiMapper = null;

		#endregion
		#region Methods

		public virtual void Bind<TFailures>(UIBattleActionsType uiBattleArmyActionsType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All, TFailures ignoredFailureFlags = default(TFailures), TFailures hidingFailureFlags = default(TFailures)) where TFailures : System.Enum
        {
			// Loading comes first so the stamp and the interactable transform are usable when
			// RefreshStamp runs at the end.
			this.LoadIfNecessary();

			this.uiBattleArmyActionsType = uiBattleArmyActionsType;
			this.uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(uiBattleArmyActionsType);

			this.Bind(this.uiBattleArmyActionsType.ToString(), this.UIMapper, tooltipClass, tooltipAutofillProfile, Convert.ToUInt64(ignoredFailureFlags), Convert.ToUInt64(hidingFailureFlags));

			// Runs after the type is stored, because the tag it adds is derived from that type.
			this.RefreshStamp();
		}

		public void Bind<TFailures>(UIBattleActionsType uiBattleArmyActionsType, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All, TFailures ignoredFailureFlags = default(TFailures), TFailures hidingFailureFlags = default(TFailures)) where TFailures : System.Enum
		{
			// Same binding as the overload above, with TooltipUtils.ActionControls as the tooltip
			// class.
			this.Bind(uiBattleArmyActionsType, TooltipUtils.ActionControls, tooltipAutofillProfile, ignoredFailureFlags, hidingFailureFlags);
		}

		public override void Unbind()
        {
			if (this.Stamp.IsLoaded)
            {
				this.Stamp.ClearTags();
			}

			base.Unbind();

			this.uiMapper = null;
			this.uiBattleArmyActionsType = UIBattleActionsType.None;
        }

		public void SetInteractive(bool value)
		{
			// Only an actual change rebuilds the stamp tags; setting the same value again does
			// nothing.
			if (this.InteractableTransform.InteractiveSelf != value)
			{
				this.InteractableTransform.InteractiveSelf = value;
				this.RefreshStamp();
			}
		}

        private void RefreshStamp()
        {
            if (this.Stamp.IsLoaded)
            {
                // Cleared first so tags from an earlier type or interactive state don't pile up:
                // the action-type tag is always added, and ButtonAvailableTag only while the item
                // is interactive.
                this.Stamp.ClearTags();

                this.Stamp.AddTag(TutorialHelper.GetUIBattleActionsStaticString(this.uiBattleArmyActionsType));
                if (this.InteractableTransform.InteractiveSelf)
                {
                    this.Stamp.AddTag(TutorialTags.ButtonAvailableTag);
                }
            }
        }

        #endregion
    }
}
