/*
 * Window hosting the settings panels, with one tab toggle per panel found under
 * settingsPanelTogglesTable, matched by index to panels and titles. PostLoad waits for the base
 * and the item pool, subscribes the tabs and close button, runs each panel's PostLoad and selects
 * the first tab; PreUnload undoes this. SettingsPanelToggle_Switch keeps one tab on, shows its
 * panel and copies its title. Input events reach panels before the window. Device changes swap
 * which of the mouse-keyboard, gamepad and touch tabs is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Extensions;

using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layout;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SystemSettingsScreen : UIWindow, IUIInputDeviceDependent
	{
		[SerializeField]
		private UITransform settingsPanelTogglesTable;
		[SerializeField]
		private List<SettingsPanel> settingsPanels;
		[SerializeField]
		private SettingItemsPool settingItemsPool;

		[SerializeField]
		private UIButton closeMenuButton;
		[SerializeField]
		private UILabel closeMenuButtonTitle;
		[SerializeField]
		private UITooltip closeMenuButtonToolTip;

		[SerializeField]
		private UILabel settingsTitle;
		
		[SerializeField]
		private UITransform keyBindingUnderline;
		[SerializeField]
		private UIButton keyBindingClearButton;

		[SerializeField]
		private UIToggle mouseKeyboardSettingToggle;
		[SerializeField]
		private UIToggle gamepadSettingToggle;
		[SerializeField]
		private UIToggle touchSettingToggle;

		/// <summary>
		/// Filled in PostLoad from child components; entry i belongs to settingsPanels[i] and
		/// settingsPanelsTitles[i].
		/// </summary>
		private IUIToggle[] settingsPanelsToggles;
		private UILabel[] settingsPanelsTitles;

		/// <summary>
		/// Stays -1 until PostLoad selects a tab; OnInputDeviceChanged does nothing while it is -1.
		/// </summary>
		private int currentPanelIndex = -1;

		public UITransform KeyBindingUnderline => this.keyBindingUnderline;
		public UIButton KeyBindingClearButton => this.keyBindingClearButton;


		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			for (int i = 0, iCount = this.settingsPanels.Count; i < iCount; i++)
			{
				if (this.settingsPanels[i].CatchInputEvent(ref inputEvent))
					return true;
			}

			return base.CatchInputEvent(ref inputEvent);
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			// The pool finishes its PostLoad before any panel's PostLoad starts.
			yield return this.settingItemsPool.PostLoad();

			this.settingsPanelsToggles = this.settingsPanelTogglesTable.GetComponentsInChildren<IUIToggle>();
			this.settingsPanelsTitles = this.settingsPanelTogglesTable.GetComponentsInChildren<UILabel>();

			for (int i = 0, iCount = this.settingsPanelsToggles.Length; i < iCount; i++)
			{
				this.settingsPanelsToggles[i].Switch += this.SettingsPanelToggle_Switch;
			}

			this.closeMenuButton.LeftClick += this.CloseButton_LeftClick;

			int settingsPanelCount = this.settingsPanels.Count;
			for (int i = 0; i < settingsPanelCount; i++)
			{
				yield return this.settingsPanels[i].PostLoad();
			}
			
			if (this.settingsPanelsToggles.Length > 0)
			{
				this.currentPanelIndex = 0;
				this.settingsPanelsToggles[this.currentPanelIndex].State = true;
			}

			// Only the mouse and keyboard tab starts visible; OnInputDeviceChanged adjusts this
			// later.
			this.touchSettingToggle.UITransform.VisibleSelf = this.gamepadSettingToggle.UITransform.VisibleSelf = false;
		}

		protected override void PreUnload()
		{
			foreach (IUIToggle toggle in this.settingsPanelsToggles)
			{
				toggle.Switch -= this.SettingsPanelToggle_Switch;
			}

			this.closeMenuButton.LeftClick -= this.CloseButton_LeftClick;

			foreach (SettingsPanel panel in this.settingsPanels)
			{
				panel.PreUnload();
			}

			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Relies on PostLoad having selected a tab, so the index is valid.
			this.settingsPanels[this.currentPanelIndex].Show(true);

			// Chooses main menu or pause menu text keys depending on whether the runtime is in the
			// out-of-game state.
			if (Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState is RuntimeState_OutGame)
			{
				this.closeMenuButtonTitle.Text = "%SystemSettingMainMenuButtonTitle";
				this.closeMenuButtonToolTip.Message = "%SystemSettingMainMenuButtonDescription";
			}
			else
			{
				this.closeMenuButtonTitle.Text = "%SystemSettingPauseMenuButtonTitle";
				this.closeMenuButtonToolTip.Message = "%SystemSettingPauseMenuButtonDescription";
			}
		}

		protected override void OnEndHide(bool instant)
		{
			this.settingsPanels[this.currentPanelIndex].Hide(true);

			base.OnEndHide(instant);
		}

		/// <summary>
		/// Fires for every toggle change, including the toggles it sets itself here; those turned
		/// off are ignored, while the current toggle switched off is selected again. IndexOf gives
		/// -1 for an unknown toggle, leaving no panel selected.
		/// </summary>
		private void SettingsPanelToggle_Switch(IUIToggle toggle, bool state)
		{
			if (!state && Array.IndexOf(this.settingsPanelsToggles, toggle) != this.currentPanelIndex)
				return;

			this.currentPanelIndex = Array.IndexOf(this.settingsPanelsToggles, toggle);

			for (int i = 0, iCount = this.settingsPanelsToggles.Length; i < iCount; i++)
			{
				bool panelState = i == this.currentPanelIndex;
				this.settingsPanelsToggles[i].State = panelState;
				this.settingsPanels[i].UpdateVisibility(panelState, !panelState);

				if (panelState)
					this.settingsTitle.Text = this.settingsPanelsTitles[i].Text;
			}
		}

		private void CloseButton_LeftClick(IUIButton button)
		{
			Services.GetService<IRuntimeService>();

			// Hiding ends in OnEndHide, which also hides the current panel.
			WindowsUtils.HideWindow(this);
		}

		private void UpdateInputDeviceSettingTogglesVisibility()
		{
			IDetectInputTypeService inputDetectService = Services.GetService<IDetectInputTypeService>();

			// Shows only the tab for the last input type; if the current panel belongs to another
			// device, it calls the switch handler with state true to jump to the visible tab, e.g.
			// gamepad input on the mouse and keyboard panel selects the gamepad tab.
			switch (inputDetectService.GetLastInputType())
			{
				case InputType.MouseKeyboard:
					this.mouseKeyboardSettingToggle.UITransform.VisibleSelf = true;
					this.gamepadSettingToggle.UITransform.VisibleSelf = false;
					this.touchSettingToggle.UITransform.VisibleSelf = false;
					// The device tabs have to be among settingsPanelsToggles for the handler to
					// find their index.
					if (this.settingsPanels[this.currentPanelIndex] is GamepadSettingsGroup || this.settingsPanels[this.currentPanelIndex] is TouchSettingsGroup)
					{
						this.SettingsPanelToggle_Switch(this.mouseKeyboardSettingToggle, true);
					}
					break;
				case InputType.GamepadDualShock4:
				case InputType.GamepadXbox360:
				case InputType.GamepadXboxOne:
				case InputType.GamepadGeneric:
					this.mouseKeyboardSettingToggle.UITransform.VisibleSelf = false;
					this.gamepadSettingToggle.UITransform.VisibleSelf = true;
					this.touchSettingToggle.UITransform.VisibleSelf = false;
					if (this.settingsPanels[this.currentPanelIndex] is MouseKeyboardSettingsGroup || this.settingsPanels[this.currentPanelIndex] is TouchSettingsGroup)
					{
						this.SettingsPanelToggle_Switch(this.gamepadSettingToggle, true);
					}
					break;
				case InputType.Touch:
				// Touch and any unlisted input type fall back to the touch tab.
				default:
					this.mouseKeyboardSettingToggle.UITransform.VisibleSelf = false;
					this.gamepadSettingToggle.UITransform.VisibleSelf = false;
					this.touchSettingToggle.UITransform.VisibleSelf = true;
					if (this.settingsPanels[currentPanelIndex] is MouseKeyboardSettingsGroup || this.settingsPanels[this.currentPanelIndex] is GamepadSettingsGroup)
					{
						this.SettingsPanelToggle_Switch(this.touchSettingToggle, true);
					}
					break;
			}
		}

		public void OnInputDeviceChanged()
		{
			if (this.currentPanelIndex >= 0)
			{
				this.UpdateInputDeviceSettingTogglesVisibility();

				// Checked after any tab switch above, so a newly selected gamepad panel refreshes
				// at once.
				if (this.settingsPanels[this.currentPanelIndex] is GamepadSettingsGroup gamepadSetting)
				{
					gamepadSetting.RefreshNow();
				}
			}
		}
	}
}
