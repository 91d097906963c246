/*
 * A setting row built around a drop list, filled either from an enum type or from a list of
 * strings, that reports each selection change to a callback and to the owning panel. Each list
 * item is bound to a SettingDropListEntry, keyed by the item's string form. The hover highlight
 * and the popup's open state are kept as independent entries in one style-tag list, so ending one
 * does not drop the other. The tooltip text includes the title of the current entry and is
 * refreshed after every selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Extensions;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettingDropList : SettingItem
	{
		[SerializeField]
		private UIDropList dropList;

		[SerializeField]
		private UITransform dropListPopUp;

		[SerializeField]
		private SettingDropListEntry currentEntry;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		/// <summary>
		/// Holds the active style tags, at most one Highlighted and one Open, and is pushed whole
		/// to the listeners each time it changes.
		/// </summary>
		private List<StaticString> styleTags = new List<StaticString>();

		private Action<object> valueChangeCallback;

		public UIDropList DropList => dropList;

		/// <summary>
		/// Follows the popup's global visibility. It is reset to false on Unbind.
		/// </summary>
		public bool IsDroplistOpened { get; private set; }

		public int SelectedIndex
		{
			get
			{
				return dropList.SelectedIndex;
			}
			set
			{
				dropList.SelectIndex(value, false, true);
			}
		}

		public object SelectedValue => dropList.SelectedEntry;

		/// <summary>
		/// The tooltip is refreshed here as well, because its description names the current entry.
		/// </summary>
		public void SelectValue(object value)
		{
			dropList.SelectEntry(value, true, true);
			RefreshTooltipTarget();
		}

		internal void BindEnum<TEnumType>(StaticString name, Type enumType, SettingsPanel settingsPanel, Action<object> valueChangeCallback) where TEnumType : Enum
		{
			Bind(name, settingsPanel);
			// Tells the drop list how to set up and tear down each item view. Every enum value is
			// handed to the entry by its ToString name.
			dropList.Configure(delegate(UITransform item, object value)
			{
				BindDropListEntry(item, value.ToString());
			}, delegate(UITransform item)
			{
				UnbindDropListEntry(item);
			});
			// Every value of the enum type is listed except those the failure utilities report as
			// silenced, and the list keeps the declaration order.
			dropList.Bind(new List<TEnumType>(Enum.GetValues(enumType) as TEnumType[]).Where((TEnumType value) => FailureUtils.IsValueNotSilenced(value)));
			this.valueChangeCallback = valueChangeCallback;
			((UIComponent)dropList).Stamp.AddTag(new StaticString($"{settingsPanel.SettingCategoryName}{name}DropList"));
		}

		internal void BindStrings(StaticString name, IEnumerable<string> values, SettingsPanel settingsPanel, Action<object> valueChangeCallback)
		{
			Bind(name, settingsPanel);
			dropList.Configure(delegate(UITransform item, object value)
			{
				BindDropListEntry(item, (string)value);
			}, delegate(UITransform item)
			{
				UnbindDropListEntry(item);
			});
			// The strings are bound as they are given. Each string is both the stored value and
			// the entry key.
			dropList.Bind(values);
			this.valueChangeCallback = valueChangeCallback;
			((UIComponent)dropList).Stamp.AddTag(new StaticString($"{settingsPanel.SettingCategoryName}{name}DropList"));
		}

		/// <summary>
		/// Swaps the items only. The callback, the stamp tag and the entry setup from BindStrings
		/// stay in place.
		/// </summary>
		internal void UpdateStrings(IEnumerable<string> values)
		{
			dropList.Bind(values);
		}

		internal override void Unbind()
		{
			((UIComponent)dropList).Stamp.ClearTags();
			dropList.Unbind();
			// Removing the item setup after dropList.Unbind lets the existing items still be torn
			// down by UnbindDropListEntry during the unbind.
			dropList.Configure(null, null);
			valueChangeCallback = null;
			IsDroplistOpened = false;
			base.Unbind();
		}

		protected override void Load()
		{
			((UIBehaviour)dropList).LoadIfNecessary();
			base.Load();
			base.MouseEnter += Control_MouseEnter;
			base.MouseLeave += Control_MouseLeave;
			dropList.SelectionChange += DropList_SelectionChange;
			dropListPopUp.VisibleGloballyChange += DropListPopUp_VisibleGloballyChange;
			styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			base.MouseEnter -= Control_MouseEnter;
			base.MouseLeave -= Control_MouseLeave;
			dropList.SelectionChange -= DropList_SelectionChange;
			dropListPopUp.VisibleGloballyChange -= DropListPopUp_VisibleGloballyChange;
			styleTagsListeners.Unload();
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
			// Wraps the localized title of the current entry in the "%SystemSettingCurrentTitle"
			// text, and ComputeDescription appends the result under the base description.
			return Utils.TextUtils.Localize("%SystemSettingCurrentTitle", Utils.TextUtils.Localize(currentEntry.Title, false), false);
		}

		private void BindDropListEntry(UITransform item, string value)
		{
			// Items without a SettingDropListEntry component are skipped, so they show no title.
			SettingDropListEntry component = ((Component)item).GetComponent<SettingDropListEntry>();
			if (component != null)
			{
				component.Bind(LongName, value);
			}
		}

		private void UnbindDropListEntry(UITransform item)
		{
			SettingDropListEntry component = ((Component)item).GetComponent<SettingDropListEntry>();
			if (component != null)
			{
				component.Unbind();
			}
		}

		private void Control_MouseEnter(IUIControl control, Vector2 mousePos)
		{
			// AddOnce prevents a second Highlighted tag when enter fires repeatedly.
			styleTags.AddOnce(StyleAdditionalTagsIdentifiers.Highlighted);
			styleTagsListeners.SetTags(styleTags.ToArray(), instant: false);
		}

		private void Control_MouseLeave(IUIControl control, Vector2 mousePos)
		{
			// Only the highlight is removed here. If the popup is still open, its Open tag stays
			// applied.
			styleTags.Remove(StyleAdditionalTagsIdentifiers.Highlighted);
			styleTagsListeners.SetTags(styleTags.ToArray(), instant: false);
		}

		private void DropListPopUp_VisibleGloballyChange(bool state)
		{
			if (state)
			{
				styleTags.AddOnce(StyleAdditionalTagsIdentifiers.Open);
			}
			else
			{
				styleTags.Remove(StyleAdditionalTagsIdentifiers.Open);
			}
			styleTagsListeners.SetTags(styleTags.ToArray(), instant: false);
			IsDroplistOpened = state;
		}

		private void DropList_SelectionChange(IUIDropList dropList, int selectedIndex)
		{
			// The callback receives the selected entry object, which is an enum value or a string
			// depending on how the row was bound.
			valueChangeCallback?.Invoke(SelectedValue);
			if (this.SettingsPanel != null)
			{
				this.SettingsPanel.OnValueChanged(this);
			}
			RefreshTooltipTarget();
		}
	}
}
