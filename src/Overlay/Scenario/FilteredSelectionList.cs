/*
 * Draws a text filter over a scrollable list of names shown as toggles, and returns the updated
 * single selection. Assigning Names marks the list dirty. The filtered subset is rebuilt when the
 * list is dirty or the typed filter changes, and otherwise reused between frames.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	public class FilteredSelectionList
	{
		public string[] Names
		{
			get
			{
				return this.names;
			}
			set
			{
				this.isDirty = true;
				this.names = value;
			}
		}

		public string Draw(string selection)
		{
			if (this.names == null || this.names.Length == 0)
			{
				// With no names, null is returned and the caller's current selection is dropped.
				return null;
			}
			string filterText = GUILayout.TextField(this.filter, new GUILayoutOption[]
			{
				GUILayout.Width(400f)
			}).ToLower();
			if (this.isDirty || filterText != this.filter)
			{
				this.filter = filterText;
				if (string.IsNullOrEmpty(this.filter))
				{
					this.filteredNames = this.names;
				}
				else
				{
					// Matching is case-insensitive substring search. Example: names "Forest" and
					// "Desert" with filter "es" keep both; "for" keeps only "Forest".
					this.filteredNames = (from name in this.names
					where name.ToLower().Contains(this.filter)
					select name).ToArray<string>();
				}
			}
			this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[]
			{
				GUILayout.Width(400f)
			});
			for (int i = 0; i < this.filteredNames.Length; i++)
			{
				string itemName = this.filteredNames[i];
				bool isSelected = itemName == selection;
				bool isToggled = GUILayout.Toggle(isSelected, itemName, new GUILayoutOption[0]);
				// Clicking the selected item clears the selection; clicking another item replaces
				// it. A selection hidden by the filter is left as it is.
				if (isToggled != isSelected)
				{
					if (isToggled)
					{
						selection = itemName;
					}
					else
					{
						selection = null;
					}
				}
			}
			GUILayout.EndScrollView();
			return selection;
		}

		private bool isDirty;

		private string[] names = new string[0];

		private string[] filteredNames = new string[0];

		private string filter = string.Empty;

		private Vector2 scrollPosition;
	}
}
