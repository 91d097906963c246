/*
 * Binds a UI action item to a squadron action type and keeps the item's tutorial stamp tags in
 * step with it. Binding looks up the action's UI mapper, which feeds the base action-item binding
 * and the tooltip image. The tags carry the action's tutorial string, plus an availability tag
 * while the control is interactive. Subclasses supply the interactable transform that
 * SetInteractive toggles. Unbind clears the tags and resets the action type to Count, which marks
 * the item as unbound.
 */
using System;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Tooltips;
using UnityEngine;
using UnityEngine.Assertions;


namespace Cyrotor.Mercury.UI
{
	public abstract class SquadronActionItem : ActionItem
	{
		public UIMapper UIMapper { get { return this.uiMapper; } }
		protected override TitleAndDescription BaseTooltipTarget { get { return this.TooltipTarget; } }
		protected abstract UITransform InteractableTransform { get; }

		[NonSerialized]
		public readonly SquadronActionTooltipTarget TooltipTarget = new SquadronActionTooltipTarget();
		/// <summary>
		/// Count stands for "no action bound"; Unbind puts it back.
		/// </summary>
		private SquadronActionType squadronActionType = SquadronActionType.Count;
		private UIMapper uiMapper = null;

		/// <summary>
		/// LoadIfNecessary runs first so the stamp and base members exist before binding. The flag
		/// enums are widened to ulong for the base Bind. RefreshStamp runs last so the tags use the
		/// newly stored action type.
		/// </summary>
		public virtual void Bind(SquadronActionType squadronActionType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutoFillProfile = ActionItemTooltipAutoFill.All, SquadronActionFailureFlags ignoredFailureFlags = SquadronActionFailureFlags.None, SquadronActionFailureFlags hidingFailureFlags = SquadronActionFailureFlags.None)
		{
			base.LoadIfNecessary();

			this.squadronActionType = squadronActionType;
			this.uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(squadronActionType);
			this.Bind(squadronActionType.ToString(), this.UIMapper, tooltipClass, tooltipAutoFillProfile, (ulong)ignoredFailureFlags, (ulong)hidingFailureFlags);
			this.RefreshStamp();
		}

		/// <summary>
		/// Uses TooltipUtils.ActionControls as the tooltip class; the call is virtual, so a
		/// subclass override of the full Bind still runs.
		/// </summary>
		public void Bind(SquadronActionType squadronActionType, ActionItemTooltipAutoFill tooltipAutoFillProfile = ActionItemTooltipAutoFill.All, SquadronActionFailureFlags ignoredFailureFlags = SquadronActionFailureFlags.None, SquadronActionFailureFlags hidingFailureFlags = SquadronActionFailureFlags.None)
		{
			this.Bind(squadronActionType, TooltipUtils.ActionControls, tooltipAutoFillProfile, ignoredFailureFlags, hidingFailureFlags);
		}

		public override void Unbind()
		{
			// Tags are touched only on a loaded stamp, matching RefreshStamp.
			if (this.Stamp.IsLoaded)
			{
				this.Stamp.ClearTags();
			}

			base.Unbind();
			this.uiMapper = null;
			this.squadronActionType = SquadronActionType.Count;
		}

		public void SetInteractive(bool value)
		{
			// Only an actual change refreshes the stamp, so repeating the same value does nothing.
			if (this.InteractableTransform.InteractiveSelf != value)
			{
				this.InteractableTransform.InteractiveSelf = value;
				this.RefreshStamp();
			}
		}

		protected override void BindTooltip(string name, UIMapper uiMapper, ActionItemTooltipAutoFill autoFillProfile)
		{
			base.BindTooltip(name, uiMapper, autoFillProfile);
			// A null mapper leaves the tooltip with UITexture.None.
			this.TooltipTarget.Image = uiMapper?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.None;
		}

		/// <summary>
		/// Rebuilds the tags from scratch rather than appending, so a stale availability tag
		/// disappears once the control stops being interactive. It does nothing while the stamp is
		/// unloaded.
		/// </summary>
		private void RefreshStamp()
		{
			if (this.Stamp.IsLoaded)
			{
				this.Stamp.ClearTags();
				this.Stamp.AddTag(TutorialHelper.GetSquadronActionStaticString(this.squadronActionType));

				if (this.InteractableTransform.InteractiveSelf)
				{
					this.Stamp.AddTag(TutorialTags.ButtonAvailableTag);
				}
			}
		}
	}
}
