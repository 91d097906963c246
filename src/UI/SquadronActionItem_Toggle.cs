/*
 * Toggle form of the squadron action item. The toggle's transform is the interactable one, and
 * binding sets a pictogram icon from the action's mapper. A switch first reports the item's stamp
 * to the tutorial controller and then raises Switch with the new state. Load hooks the toggle
 * after both the toggle and the base have loaded. Unload unhooks it before the base unloads.
 */
using System;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using UnityEngine;
using UnityEngine.Assertions;


namespace Cyrotor.Mercury.UI
{
	public class SquadronActionItem_Toggle : SquadronActionItem
	{
		[Header("Toggle")]
		[SerializeField]
		private UIToggle toggle = null;
		[SerializeField]
		private UIAbstractImage icon = null;

		public event Action<bool> Switch = null;
		/// <summary>
		/// SetInteractive and the stamp's availability tag act on the toggle's transform.
		/// </summary>
		protected override UITransform InteractableTransform { get { return this.toggle.UITransform; } }

		public override void Bind(Interop.SquadronActionType squadronActionType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutofillProfile = ActionItemTooltipAutoFill.All, Interop.SquadronActionFailureFlags ignoredFailureFlags = Interop.SquadronActionFailureFlags.None, Interop.SquadronActionFailureFlags hidingFailureFlags = Interop.SquadronActionFailureFlags.None)
		{
			base.Bind(squadronActionType, tooltipClass, tooltipAutofillProfile, ignoredFailureFlags, hidingFailureFlags);
			// Runs after base Bind so UIMapper is set; with no mapper the icon becomes
			// UITexture.None.
			this.icon.Texture = this.UIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
		}

		public void SetState(bool value)
		{
			// Writes the toggle's state directly, for callers that mirror an outside value.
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

		private void Toggle_Switch(IUIToggle obj, bool state)
		{
			// The tutorial controller is told first, then Switch passes on the toggle's new state.
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
			this.Switch?.Invoke(state);
		}
	}
}
