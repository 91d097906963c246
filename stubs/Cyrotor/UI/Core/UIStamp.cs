// Stand-in for the maker's UI stamp: the tags a component carries.
using System.Collections.Generic;
using Cyrotor;

namespace Cyrotor.UI
{
	public struct UIStamp
	{
		public StaticString Key;

		public bool IsLoaded;

		public int RegistrationId;

		public int KeyGuid;

		private List<StaticString> tags;

		public void AddTag(StaticString tag)
		{
			if (this.tags == null)
			{
				this.tags = new List<StaticString>();
			}

			if (!this.tags.Contains(tag))
			{
				this.tags.Add(tag);
				UIStampsManager.NotifyTagChanged(this.KeyGuid, tag, true);
			}
		}

		public void RemoveTag(StaticString tag)
		{
			this.tags?.Remove(tag);
		}

		public void ClearTags()
		{
			this.tags?.Clear();
		}

		public bool HasTags()
		{
			return this.tags != null && this.tags.Count > 0;
		}

		public StaticString[] GetTags()
		{
			return this.tags == null ? new StaticString[0] : this.tags.ToArray();
		}

		public bool HasTag(StaticString tag)
		{
			return this.tags != null && this.tags.Contains(tag);
		}

		public override string ToString()
		{
			return this.tags == null ? string.Empty : string.Join(",", this.tags);
		}
	}
}
