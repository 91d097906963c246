// Stand-in for the maker's UI drop list interface.
using System;
using System.Collections;

namespace Cyrotor.UI.Interactables
{
	public interface IUIDropList : IUIControl
	{
		event Action<IUIDropList, int> SelectionChange;

		int EntriesCount { get; }

		int SelectedIndex { get; }

		object SelectedEntry { get; }

		UITransform CurrentItem { get; }

		void Configure(UIDropList.BindItemDelegate bindItem, UIDropList.UnbindItemDelegate unbindItem = null);

		void Bind(IEnumerable entries);

		void Unbind();

		void SelectIndex(int index, bool shouldSendNotification);

		void SelectIndex(int index, bool instant = false, bool autoValidate = false);

		void SelectEntry(object entry, bool instant = false, bool autoValidate = false);

		void RefreshItems();
	}
}
