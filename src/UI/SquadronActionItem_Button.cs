/*
 * Button form of the squadron action item. The button's transform is the interactable one, and
 * binding sets a pictogram icon from the action's mapper. A left click first reports the item's
 * stamp to the tutorial controller and then raises LeftClick. Load hooks the button only after
 * both the button and the base have loaded. Unload unhooks it before the base unloads, mirroring
 * that order.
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
	public class SquadronActionItem_Button : SquadronActionItem
	{
		[Header("Button")]
		[SerializeField]
		private UIButton button = null;
		[SerializeField]
		private UIAbstractImage icon = null;

		public event Action LeftClick = null;
		public UIButton Button { get { return this.button; } }
		/// <summary>
		/// SetInteractive and the stamp's availability tag act on the button's own transform.
		/// </summary>
		protected override UITransform InteractableTransform { get { return this.button.UITransform; } }

		public override void Bind(Interop.SquadronActionType squadronActionType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutoFillProfile = ActionItemTooltipAutoFill.All, Interop.SquadronActionFailureFlags ignoredFailureFlags = Interop.SquadronActionFailureFlags.None, Interop.SquadronActionFailureFlags hidingFailureFlags = Interop.SquadronActionFailureFlags.None)
		{
			base.Bind(squadronActionType, tooltipClass, tooltipAutoFillProfile, ignoredFailureFlags, hidingFailureFlags);
			// Runs after base Bind so UIMapper is already set; with no mapper the icon becomes
			// UITexture.None.
			this.icon.Texture = this.UIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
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
			// The tutorial controller sees the interaction before any outside listener reacts to
			// the click.
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
			this.LeftClick?.Invoke();
		}
	}
}
