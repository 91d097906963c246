// Stand-in for the maker's UI reactivity state: the reactivity tags of an interactable.
using System.Collections.Generic;

namespace Cyrotor.UI.Interactables
{
	public struct UIReactivityState
	{
		private List<StaticString> tags;

		public IReadOnlyList<StaticString> Tags
		{
			get
			{
				return this.TagList;
			}
		}

		private List<StaticString> TagList
		{
			get
			{
				if (this.tags == null)
				{
					this.tags = new List<StaticString>();
				}

				return this.tags;
			}
		}

		public void Add(StaticString tag)
		{
			if (tag != null && !this.TagList.Contains(tag))
			{
				this.TagList.Add(tag);
			}
		}

		public void Add(StaticString[] tags)
		{
			if (tags != null)
			{
				foreach (StaticString tag in tags)
				{
					this.Add(tag);
				}
			}
		}

		public bool Contains(StaticString tag)
		{
			return this.tags != null && this.tags.Contains(tag);
		}

		public void Clear()
		{
			this.tags?.Clear();
		}

		public static class Key
		{
			public static readonly StaticString Hover = new StaticString("Hover");

			public static readonly StaticString Pressed = new StaticString("Pressed");

			public static readonly StaticString Focused = new StaticString("Focused");

			public static readonly StaticString Selected = new StaticString("Selected");

			public static readonly StaticString Disabled = new StaticString("Disabled");
		}
	}
}
