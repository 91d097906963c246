// Stand-in for the maker's UI drop list: holds its entries and selection; a selection made by the code raises the change only where it asks to send it.
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.UI.Layouts;

namespace Cyrotor.UI.Interactables
{
	public class UIDropList : UIControl, IUIDropList
	{
		private readonly List<object> entries = new List<object>();

		private readonly List<bool> enabledEntries = new List<bool>();

		private BindItemDelegate bindItem;

		private UnbindItemDelegate unbindItem;

		private int selectedIndex = -1;

		public delegate void BindItemDelegate(UITransform item, object entry);

		public delegate void UnbindItemDelegate(UITransform item);

		public event Action<IUIDropList, int> SelectionChange;

		public int EntriesCount
		{
			get
			{
				return this.entries.Count;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return this.selectedIndex;
			}
		}

		public object SelectedEntry
		{
			get
			{
				return this.selectedIndex >= 0 && this.selectedIndex < this.entries.Count ? this.entries[this.selectedIndex] : null;
			}
		}

		public UITransform CurrentItem { get; set; }

		public UITable1D ItemsTable { get; set; }

		public UITransform Popup { get; set; }

		public bool PopupVisible { get; private set; }

		public void Configure(BindItemDelegate bindItem, UnbindItemDelegate unbindItem = null)
		{
			this.bindItem = bindItem;
			this.unbindItem = unbindItem;
		}

		public void Bind(IEnumerable entries)
		{
			this.ClearEntries();
			if (entries != null)
			{
				foreach (object entry in entries)
				{
					this.AddEntry(entry);
				}
			}
		}

		public void Unbind()
		{
			this.ClearEntries();
		}

		public void AddEntry(object entry)
		{
			this.entries.Add(entry);
			this.enabledEntries.Add(true);
		}

		public void ClearEntries()
		{
			this.entries.Clear();
			this.enabledEntries.Clear();
			this.selectedIndex = -1;
		}

		public void EnableIndex(int index, bool enable)
		{
			if (index >= 0 && index < this.enabledEntries.Count)
			{
				this.enabledEntries[index] = enable;
			}
		}

		public void EnableEntry(object entry, bool enable)
		{
			this.EnableIndex(this.entries.IndexOf(entry), enable);
		}

		public void SelectIndex(int index, bool shouldSendNotification)
		{
			this.Select(index, shouldSendNotification);
		}

		public void SelectIndex(int index, bool instant = false, bool autoValidate = false)
		{
			this.Select(index, false);
		}

		public void SelectEntry(object entry, bool instant = false, bool autoValidate = false)
		{
			this.Select(this.entries.IndexOf(entry), false);
		}

		private void Select(int index, bool shouldSendNotification)
		{
			if (index < -1 || index >= this.entries.Count)
			{
				return;
			}

			bool changed = this.selectedIndex != index;
			this.selectedIndex = index;
			this.RefreshItems();

			if (changed && shouldSendNotification)
			{
				this.SelectionChange?.Invoke(this, index);
			}
		}

		public void RefreshItems()
		{
			if (this.CurrentItem != null && this.bindItem != null && this.SelectedEntry != null)
			{
				this.bindItem(this.CurrentItem, this.SelectedEntry);
			}
		}

		public void UpdatePopupVisibility(bool display = false, bool instant = false)
		{
			this.PopupVisible = display;
			if (this.Popup != null)
			{
				this.Popup.VisibleSelf = display;
			}
		}
	}
}
