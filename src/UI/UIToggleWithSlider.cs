/*
 * Pairs a toggle with an animated handle and two labelled ends. When the state is false the start
 * side is tagged Active and the end side Inactive, and the reverse when it is true. Flipping the
 * toggle raises Switch with the new state, then plays the handle animation forward, or reversed
 * when the state is false. When that animation stops, both ends' tags are recomputed from its
 * final ratio. The Bind methods fill each end's label and picto from a UIMapper.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class UIToggleWithSlider : UIComponent
	{
		private static class AnimatorEventTrigger
		{
			public static readonly StaticString Start = new StaticString("Start");
			public static readonly StaticString End = new StaticString("End");
		}
		
		public event Action<bool> Switch;

		public UIToggle Toggle
		{
			get
			{
				return this.toggle;
			}
		}

		/// <summary>
		/// A null mapper gives an error text and no image; each label or picto is set only if it is
		/// assigned.
		/// </summary>
		public void BindStart(UIMapper uiMapper)
		{
			if (this.startLabel != null)
			{
				this.startLabel.Text = ((uiMapper != null) ? uiMapper.Title : null) ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			if (this.startPicto != null)
			{
				this.startPicto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			}
		}

		public void BindEnd(UIMapper uiMapper)
		{
			if (this.endLabel != null)
			{
				this.endLabel.Text = ((uiMapper != null) ? uiMapper.Title : null) ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			if (this.endPicto != null)
			{
				this.endPicto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			}
		}

		public void Unbind()
		{
			if (this.endLabel != null)
			{
				this.endLabel.Text = string.Empty;
			}
			if (this.endPicto != null)
			{
				this.endPicto.Texture = UITexture.None;
			}
		}

		/// <summary>
		/// Sets the toggle state and moves the handle to match, instantly if asked.
		/// </summary>
		public void SetState(bool state, bool instant = false)
		{
			this.toggle.State = state;
			this.PlayAnimation(instant);
		}

		/// <summary>
		/// Handlers are attached after base.Load. The handle is snapped to the current state before
		/// the tag listeners are reloaded and given the tags for the loaded state.
		/// </summary>
		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			this.handleGripLeftAnimator?.LoadIfNecessary();
			this.startLabel?.LoadIfNecessary();
			this.endLabel?.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
			this.handleGripLeftAnimator.InProgressChange += this.HandleGripLeftAnimator_InProgressChange;
			this.PlayAnimation(true);
			this.startTagListeners.Reload();
			this.endTagListeners.Reload();
			this.startTagListeners.AddTag(this.toggle.State ? StyleAdditionalTagsIdentifiers.Inactive : StyleAdditionalTagsIdentifiers.Active, true, false);
			this.endTagListeners.AddTag(this.toggle.State ? StyleAdditionalTagsIdentifiers.Active : StyleAdditionalTagsIdentifiers.Inactive, true, false);
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			this.handleGripLeftAnimator.InProgressChange -= this.HandleGripLeftAnimator_InProgressChange;
			base.Unload();
		}

		/// <summary>
		/// Instant is forced when the component isn't globally visible. The instant path replaces
		/// both ends' tags and applies them at once, then snaps the handle to ratio 1 for true or 0
		/// for false. Otherwise the animation plays, reversed when the state is false.
		/// </summary>
		private void PlayAnimation(bool instant = false)
		{
			instant |= !base.UITransform.VisibleGlobally;
			if (instant)
			{
				this.startTagListeners.ClearTags(false, false);
				this.endTagListeners.ClearTags(false, false);
				this.startTagListeners.AddTag(this.toggle.State ? StyleAdditionalTagsIdentifiers.Inactive : StyleAdditionalTagsIdentifiers.Active, false, false);
				this.endTagListeners.AddTag(this.toggle.State ? StyleAdditionalTagsIdentifiers.Active : StyleAdditionalTagsIdentifiers.Inactive, false, false);
				this.startTagListeners.ApplyTags(true);
				this.endTagListeners.ApplyTags(true);
			}
			// A running animation is paused before either the reset or the replay.
			if (this.handleGripLeftAnimator.InProgress)
			{
				this.handleGripLeftAnimator.Pause();
			}
			if (instant)
			{
				this.handleGripLeftAnimator.ResetAtRatio(this.toggle.State ? 1f : 0f, true);
				return;
			}
			this.handleGripLeftAnimator.IsReversed = !this.toggle.State;
			this.handleGripLeftAnimator.Play();
		}

		private void Toggle_Switch(IUIToggle toggle, bool state)
		{
			Action<bool> switchEvent = this.Switch;
			if (switchEvent != null)
			{
				switchEvent(state);
			}
			this.PlayAnimation(false);
		}

		/// <summary>
		/// Only the end of an animation matters here. Tags are cleared, then set from the final
		/// ratio: at or below 0 the start side is Active, and at or above 1 the end side is Active.
		/// A ratio strictly between leaves both ends without these tags.
		/// </summary>
		private void HandleGripLeftAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
		{
			if (inProgress)
			{
				return;
			}
			this.startTagListeners.ClearTags(false, false);
			this.endTagListeners.ClearTags(false, false);
			float ratio = source.ComputeCurrentRatio();
			if (Mathf.Approximately(ratio, 0f) || ratio <= 0f)
			{
				this.startTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Active, false, false);
				this.endTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, false, false);
			}
			if (Mathf.Approximately(ratio, 1f) || ratio >= 1f)
			{
				this.startTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, false, false);
				this.endTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Active, false, false);
			}
			this.startTagListeners.ApplyTags(false);
			this.endTagListeners.ApplyTags(false);
		}

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UIAnimatorComponent handleGripLeftAnimator;

		[SerializeField]
		private UILabel startLabel;

		[SerializeField]
		private UIAbstractImage startPicto;

		[SerializeField]
		private StyleAdditionalTagListeners startTagListeners;

		[SerializeField]
		private UILabel endLabel;

		[SerializeField]
		private UIAbstractImage endPicto;

		[SerializeField]
		private StyleAdditionalTagListeners endTagListeners;
	}
}
