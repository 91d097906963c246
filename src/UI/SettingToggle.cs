/*
 * A settings row shown as two toggles, one for on and one for off, kept opposite to each other;
 * State reads the on toggle. Switching either toggle goes through SetState, which updates both and
 * refreshes the tooltip. Unless silent, SetState also invokes the callback and notifies the owning
 * SettingsPanel. Load subscribes to the toggles and to mouse enter and leave, which add or clear a
 * highlight tag on the style listeners.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.UI.Helpers;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SettingToggle : SettingItem
    {
		[SerializeField]
		private UIToggle toggleOff;
		[SerializeField]
		private UIToggle	toggleOn;
		[SerializeField]
		private StyleAdditionalTagListeners	styleTagsListeners;
		
		private System.Action<bool> valueChangeCallback;
		
		public bool State
		{
			get => this.toggleOn.State;

			// Writes both toggles so exactly one of them is on.
			private set
			{
				this.toggleOn.State = value;
				this.toggleOff.State = !value;
			}
		}

		/// <summary>
		/// The tooltip is refreshed even when silent, so the description matches the new state.
		/// The toggle plays no sound of its own, so playSound changes nothing here.
		/// </summary>
		public void SetState(bool state, bool silent = false, bool playSound = false)
		{
			this.State = state;

			if (!silent)
			{
				this.valueChangeCallback?.Invoke(this.State);

				if (this.SettingsPanel != null)
				{
					this.SettingsPanel.OnValueChanged(this);
				}
			}

			this.RefreshTooltipTarget();
		}

		internal void Bind(StaticString name, SettingsPanel settingsPanel, System.Action<bool> valueChangeCallback)
		{
			this.Bind(name, settingsPanel);
			this.valueChangeCallback = valueChangeCallback;
			
			// Both start off; SettingsPanel.AddToggle follows Bind with a silent SetState that
			// applies the real value.
			this.toggleOff.State = false;
			this.toggleOn.State = false;

			// Tags join category, name and ToggleOff or ToggleOn; Unbind clears them.
			this.toggleOff.Stamp.AddTag(new StaticString($"{settingsPanel.SettingCategoryName}{name}ToggleOff"));
			this.toggleOn.Stamp.AddTag(new StaticString($"{settingsPanel.SettingCategoryName}{name}ToggleOn"));
		}
		internal override void Unbind()
		{
			this.toggleOn.Stamp.ClearTags();
			this.toggleOff.Stamp.ClearTags();

			this.toggleOn.State = false;
			this.toggleOff.State = false;
			this.valueChangeCallback = null;

			base.Unbind();
		}

		protected override void Load()
		{
			this.toggleOff.LoadIfNecessary();
			this.toggleOn.LoadIfNecessary();

			base.Load();

			this.MouseEnter += this.Control_MouseEnter;
			this.MouseLeave += this.Control_MouseLeave;

			this.toggleOff.Switch += this.ToggleOff_Switch;
			this.toggleOn.Switch += this.ToggleOn_Switch;

			this.styleTagsListeners.Reload();
		}
		protected override void Unload()
		{
			this.styleTagsListeners.Unload();

			this.MouseEnter -= this.Control_MouseEnter;
			this.MouseLeave -= this.Control_MouseLeave;

			this.toggleOff.Switch -= this.ToggleOff_Switch;
			this.toggleOn.Switch -= this.ToggleOn_Switch;

			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();

			// Load performs the first Reload, so editor validation before loading does nothing.
			if (!this.Loaded)
				return;

			this.styleTagsListeners.Reload();
		}

		private void Control_MouseEnter(IUIControl control, Vector2 mousePos)
		{
			this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted);
		}

		private void Control_MouseLeave(IUIControl control, Vector2 mousePos)
		{
			// Leaving clears every extra tag, not only Highlighted.
			this.styleTagsListeners.ClearTags();
		}

		private void ToggleOff_Switch(IUIToggle toggle, bool state)
		{
			// The off toggle switching on means the setting is off, so its state is inverted.
			this.SetState(!state);
		}

		private void ToggleOn_Switch(IUIToggle toggle, bool state)
		{
			this.SetState(state);
		}

		protected override string ComputeSpecificDescription()
		{
			// The state word is localized first, then placed into the shared current-value
			// template.
			string stateText = Utils.TextUtils.Localize(this.State ? "%SystemSettingToggleOnAltTitle" : "%SystemSettingToggleOffAltTitle");
			return Utils.TextUtils.Localize("%SystemSettingCurrentTitle", stateText);
		}
	}
}
