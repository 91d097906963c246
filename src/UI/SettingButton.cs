/*
 * A setting row that shows a localized action caption next to a button and runs a caller-supplied
 * callback when the button is clicked. Bind stores the callback and gives the button a stamp tag
 * made from the panel's category plus the setting name. Unbind clears both. Load and Unload pair
 * the mouse and click subscriptions. Hovering adds a highlight style tag, and leaving removes
 * every style tag again.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettingButton : SettingItem
	{
		[SerializeField]
		private UIButton button;

		[SerializeField]
		private UILabel actionLabel;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		private Action onClickCallback;

		internal void Bind(StaticString name, SettingsPanel settingsPanel, Action onPressCallback)
		{
			Bind(name, settingsPanel);
			// The caption key is built from the prefixed name. For example, with a LongName of
			// "Foo" the key is "%FooActionTitle".
			actionLabel.Text = $"%{LongName}ActionTitle";
			onClickCallback = onPressCallback;
			((UIComponent)button).Stamp.AddTag(new StaticString($"{settingsPanel.SettingCategoryName}{name}Button"));
		}

		internal override void Unbind()
		{
			((UIComponent)button).Stamp.ClearTags();
			onClickCallback = null;
			base.Unbind();
		}

		protected override void Load()
		{
			((UIBehaviour)button).LoadIfNecessary();
			base.Load();
			base.MouseEnter += Control_MouseEnter;
			base.MouseLeave += Control_MouseLeave;
			button.LeftClick += Button_LeftClick;
			styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			styleTagsListeners.Unload();
			base.MouseEnter -= Control_MouseEnter;
			base.MouseLeave -= Control_MouseLeave;
			button.LeftClick -= Button_LeftClick;
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			if (base.Loaded)
			{
				styleTagsListeners.Reload();
			}
		}

		protected override string ComputeSpecificDescription()
		{
			return string.Empty;
		}

		private void Control_MouseEnter(IUIControl control, Vector2 mousePos)
		{
			styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, apply: true, instant: false);
		}

		private void Control_MouseLeave(IUIControl control, Vector2 mousePos)
		{
			// This clears every style tag, not just the highlight, because a plain button tracks
			// no other state.
			styleTagsListeners.ClearTags(apply: true, instant: false);
		}

		private void Button_LeftClick(IUIButton button)
		{
			// The caller's action runs first, and the panel is notified afterwards. A click after
			// Unbind invokes nothing but still notifies a panel if one is set.
			onClickCallback?.Invoke();
			if (this.SettingsPanel != null)
			{
				this.SettingsPanel.OnValueChanged(this);
			}
		}
	}
}
