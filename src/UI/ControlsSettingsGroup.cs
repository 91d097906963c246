/*
 * Manages the controls panel, whose rows include key binders that capture new key bindings. This
 * class doesn't create those rows. It refreshes them, cancels any capture still in progress before
 * hiding or resetting, and clears all items on hide and unload. It needs the action mapping
 * service that PostLoad binds. It also moves two shared widgets owned by SystemSettingsScreen out
 * of the rows before the panel hides.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
  public class ControlsSettingsGroup : SettingsPanel
	{
		private static string categoryName = "Controls";

		public override string SettingCategoryName
		{
			get
			{
				return ControlsSettingsGroup.categoryName;
			}
		}

		private IActionMappingService actionMappingService
		{
			get;
			set;
		}

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IActionMappingService>(delegate(IActionMappingService service)
			{
				this.actionMappingService = service;
			} );
		}

		internal override void PreUnload()
		{
			// Items are cleared here as well as in OnEndHide, so none are left behind when the
			// panel is unloaded without being hidden first.
			this.RemoveAll();
			this.actionMappingService = null;
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Unlike the other settings groups, this panel shows the reset-to-default button.
			this.resetToDefaultButton.UITransform.VisibleSelf = true;
		}

        protected override void OnBeginHide(bool instant)
		{
			// Any key capture still in progress is stopped before the widgets are moved and the
			// panel hides.
			this.StopRebinding();
            SystemSettingsScreen window = WindowsUtils.GetWindow<SystemSettingsScreen>();
			// The underline and clear button belong to SystemSettingsScreen, not to a single row.
			// They are moved under the item pool's transform before hiding, and so before
			// OnEndHide removes the rows.
			window.KeyBindingUnderline.transform.SetParent(this.settingItemsPool.transform);
			window.KeyBindingClearButton.transform.SetParent(this.settingItemsPool.transform);
			base.OnBeginHide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			this.RemoveAll();
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
			ActionMapDefinition.KeyBinding keyBinding = default(ActionMapDefinition.KeyBinding);
			// Only SettingKeyBinder rows are refreshed. Other item types are skipped through the
			// `as` cast.
			foreach (KeyValuePair<StaticString, SettingItem> current in this.settingItems)
			{
				SettingKeyBinder settingKeyBinder = current.Value as SettingKeyBinder;
				if (settingKeyBinder != null)
				{
					settingKeyBinder.Refresh();
				}
			}
			this.actionMappingService.TryGetActionKeyBinding(InputAction.ActivateOrSelect.ActionMapName, InputAction.ActivateOrSelect.ActionId, out keyBinding);
		}

		/// <summary>
		/// Stops any active capture, then resets every key binder to its default. Other items are
		/// left untouched. It always returns true.
		/// </summary>
		protected bool ResetBindingsToDefault()
		{
			this.StopRebinding();
			foreach (KeyValuePair<StaticString, SettingItem> current in this.settingItems)
			{
				SettingKeyBinder settingKeyBinder = current.Value as SettingKeyBinder;
				if (settingKeyBinder != null)
				{
					if (settingKeyBinder.RebindingInProgress)
					{
						settingKeyBinder.StopRebinding();
					}
					settingKeyBinder.ResetToDefault();
				}
			}
			return true;
		}

		/// <summary>
		/// Cancels capture only on binders that report a capture in progress. Other rows are
		/// ignored.
		/// </summary>
		private void StopRebinding()
		{
			foreach (KeyValuePair<StaticString, SettingItem> current in this.settingItems)
			{
				SettingKeyBinder settingKeyBinder = current.Value as SettingKeyBinder;
				if (settingKeyBinder != null && settingKeyBinder.RebindingInProgress)
				{
					settingKeyBinder.StopRebinding();
				}
			}
		}
	}
}
