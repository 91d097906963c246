/*
 * Abstract base for one page of system settings. Subclasses build rows with the Add methods. Each
 * one reuses an item already registered under the same name, unbinding it first, or takes a new
 * one from the shared SettingItemsPool, then binds it and applies the initial value silently.
 * RemoveAll unbinds every item and returns it to the pool. Items report edits through
 * OnValueChanged. CatchInputEvent lets an exit event close an open drop list, cancel a slider drag
 * or stop a key rebinding before the window sees it.
 */
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Mercury.Data;

using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class SettingsPanel : UIPanel
	{
		public abstract string SettingCategoryName { get; }
		/// <summary>
		/// E.g. a category named Audio gives SystemSettingAudio.
		/// </summary>
		public string SettingNamePrefix => $"SystemSetting{this.SettingCategoryName}";

		[SerializeField]
		protected UIButton resetToDefaultButton;
		[SerializeField]
		protected UITransform settingItemsTable;
		[SerializeField]
		protected UIScrollView settingItemsScrollView;
		[SerializeField]
		protected UIImageEffect settingItemsGradient;
		[SerializeField]
		protected SettingItemsPool settingItemsPool;

		/// <summary>
		/// Keyed by setting name, or by action id for key binders; every value came from
		/// settingItemsPool and goes back there in RemoveAll.
		/// </summary>
		protected Dictionary<StaticString, SettingItem> settingItems = new Dictionary<StaticString, SettingItem>();

		public virtual bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsExitEvent())
			{
				// Only the first item found in an active state is handled and the event consumed;
				// dictionary order decides between several.
				foreach (KeyValuePair<StaticString, SettingItem> entry in this.settingItems)
				{
					SettingDropList settingDropList = entry.Value as SettingDropList;
					if (settingDropList != null && settingDropList.IsDroplistOpened)
					{
						settingDropList.DropList.UpdatePopupVisibility(false);
						return true;
					}

					SettingSlider settingSlider = entry.Value as SettingSlider;
					if (settingSlider != null && settingSlider.UISlider.IsDragging)
					{
						settingSlider.UISlider.CancelDrag(ref inputEvent);
						return true;
					}

					SettingKeyBinder settingKeyBinder = entry.Value as SettingKeyBinder;
					if (settingKeyBinder != null && settingKeyBinder.RebindingInProgress)
					{
						settingKeyBinder.StopRebinding();
						return true;
					}
				}
			}

			return false;
		}

		public SettingItem GetSettingItem(StaticString name)
		{
			// Throws KeyNotFoundException for an unregistered name.
			return this.settingItems[name];
		}
		public T GetSettingItem<T>(StaticString name) where T : SettingItem
		{
			// Looks up the component on the item's GameObject, so the result is null when no
			// component of type T is there.
			return this.settingItems[name].GetComponent<T>();
		}

		/// <summary>
		/// Hooks for subclasses; SystemSettingsScreen runs each panel's PostLoad in turn after the
		/// pool's PostLoad, and PreUnload when unloading.
		/// </summary>
		internal virtual IEnumerator PostLoad()
		{
			yield break;
		}
		internal virtual void PreUnload() { }

		internal void OnValueChanged(SettingItem settingItem)
		{
			// Marks the panel for refresh and tells the item's tooltip its content changed, so it
			// can show the new value.
			this.Dirtyfy();

			settingItem.Tooltip.OnContentChanged();
		}

		protected override void Refresh()
		{
			base.Refresh();

			// The gradient is only enabled while the vertical scroll bar is visible.
			this.settingItemsGradient.enabled = this.settingItemsScrollView.VerticalScrollBar.IsVisible;
		}

		protected SettingToggle AddToggle(StaticString name, bool initialValue, System.Action<bool> valueChangeCallback)
		{
			SettingToggle settingToggle;
			// A name already registered reuses its item; the explicit cast throws
			// InvalidCastException if that item is a different kind.
			if (this.settingItems.TryGetValue(name, out SettingItem settingItem))
			{
				settingItem.Unbind();
				settingToggle = (SettingToggle)settingItem;
			}
			else
			{
				settingToggle = this.settingItemsPool.GetOrCreateSettingToggle(this.settingItemsTable);
				this.settingItems.Add(name, settingToggle);
			}

			settingToggle.Bind(name, this, valueChangeCallback);
			// Silent, so the initial value reaches neither the callback nor OnValueChanged.
			settingToggle.SetState(initialValue, true);

			return settingToggle;
		}
		protected SettingSlider AddSlider(StaticString name, float min, float max, float step, SettingSlider.ShowText showText, float initialValue, System.Action<float> valueChangeCallback, bool updateOnRelease = false)
		{
			SettingSlider settingSlider;
			if (this.settingItems.TryGetValue(name, out SettingItem settingItem))
			{
				settingItem.Unbind();
				settingSlider = (SettingSlider)settingItem;
			}
			else
			{
				settingSlider = this.settingItemsPool.GetOrCreateSettingSlider(this.settingItemsTable);
				this.settingItems.Add(name, settingSlider);
			}

			settingSlider.Bind(name, min, max, step, showText, this, valueChangeCallback, updateOnRelease);
			// Silent, refreshes the tooltip, and forces a redraw even if the value matches the
			// cached one.
			settingSlider.SetValue(initialValue, true, true, true);

			return settingSlider;
		}
		protected SettingDropList AddEnumDropList<TEnum>(StaticString name, TEnum initialValue, System.Action<object> valueChangeCallback) where TEnum : struct, System.Enum, System.IConvertible
		{
			SettingDropList settingDropList;
			if (this.settingItems.TryGetValue(name, out SettingItem settingItem))
			{
				settingItem.Unbind();
				settingDropList = (SettingDropList)settingItem;
			}
			else
			{
				settingDropList = this.settingItemsPool.GetOrCreateSettingDropList(this.settingItemsTable);
				this.settingItems.Add(name, settingDropList);
			}

			// The drop list is filled from the enum type's members before the initial value is
			// selected.
			settingDropList.BindEnum<TEnum>(name, typeof(TEnum), this, valueChangeCallback);
			settingDropList.SelectValue(initialValue);

			return settingDropList;
		}
		protected SettingDropList AddStringsDropList(StaticString name, string initialValue, IEnumerable<string> values, System.Action<object> valueChangeCallback)
		{
			SettingDropList settingDropList;
			if (this.settingItems.TryGetValue(name, out SettingItem settingItem))
			{
				settingItem.Unbind();
				settingDropList = (SettingDropList)settingItem;
			}
			else
			{
				settingDropList = this.settingItemsPool.GetOrCreateSettingDropList(this.settingItemsTable);
				this.settingItems.Add(name, settingDropList);
			}

			settingDropList.BindStrings(name, values, this, valueChangeCallback);
			settingDropList.SelectValue(initialValue);

			return settingDropList;
		}
		protected SettingButton AddButton(StaticString name, System.Action onClickCallback)
		{
			SettingButton settingButton;
			if (this.settingItems.TryGetValue(name, out SettingItem settingItem))
			{
				settingItem.Unbind();
				settingButton = (SettingButton)settingItem;
			}
			else
			{
				settingButton = this.settingItemsPool.GetOrCreateSettingButton(this.settingItemsTable);
				this.settingItems.Add(name, settingButton);
			}

			settingButton.Bind(name, this, onClickCallback);

			return settingButton;
		}
		protected SettingCaptionedImage AddCaptionedImage(StaticString name)
		{
			SettingCaptionedImage captionedImageSetting;
			if (this.settingItems.TryGetValue(name, out SettingItem settingItem))
			{
				settingItem.Unbind();
				captionedImageSetting = (SettingCaptionedImage)settingItem;
			}
			else
			{
				captionedImageSetting = this.settingItemsPool.GetOrCreateSettingCaptionedImage(this.settingItemsTable);
				this.settingItems.Add(name, captionedImageSetting);
			}

			captionedImageSetting.Bind(name, this);

			return captionedImageSetting;
		}

		protected SettingKeyBinder AddMouseKeyboardBinder(InputAction inputAction)
		{
			// Key binders are never reused: Dictionary.Add throws ArgumentException for an action
			// id already present, so RemoveAll has to run before rebuilding.
			SettingKeyBinder settingackKeyBinder = this.settingItemsPool.GetOrCreateSettingMouseKeyboardBinder(this.settingItemsTable);
			this.settingItems.Add(new StaticString(inputAction.ActionId), settingackKeyBinder);
			settingackKeyBinder.Bind(ref inputAction, this);

			return settingackKeyBinder;
		}
		protected SettingKeyBinder AddGamepadBinder(InputAction inputAction)
		{
			SettingKeyBinder settingackKeyBinder = this.settingItemsPool.GetOrCreateSettingGamepadBinder(this.settingItemsTable);
			this.settingItems.Add(new StaticString(inputAction.ActionId), settingackKeyBinder);
			settingackKeyBinder.Bind(ref inputAction, this);

			return settingackKeyBinder;
		}

		protected void RemoveAll()
		{
			foreach (KeyValuePair<StaticString, SettingItem> settingItemEntry in this.settingItems)
			{
				SettingItem settingItem = settingItemEntry.Value;
				settingItem.Unbind();
				this.settingItemsPool.ReleaseSettingItem(settingItem);
			}

			// Cleared after the loop, since a dictionary cannot change while it is being
			// enumerated.
			this.settingItems.Clear();
		}
	}
}
