// Stand-in for the maker's UI style controller: holds its target, style names and additional tags.
using System.Collections.Generic;
using Cyrotor.UI.Interactables;

namespace Cyrotor.UI.Styles.Scene
{
	public struct UIStyleController
	{
		private object target;

		private List<StaticString> additionalTags;

		private StaticString[] styleNames;

		public object Target
		{
			get
			{
				return this.target;
			}
		}

		public StaticString[] StyleNames
		{
			get
			{
				return this.styleNames;
			}
		}

		public IReadOnlyList<StaticString> AdditionalTags
		{
			get
			{
				return this.Tags;
			}
		}

		private List<StaticString> Tags
		{
			get
			{
				if (this.additionalTags == null)
				{
					this.additionalTags = new List<StaticString>();
				}

				return this.additionalTags;
			}
		}

		public void Bind(object target)
		{
			this.target = target;
		}

		public void Unbind()
		{
			this.target = null;
		}

		public void SetStyleNames(string[] styleNames)
		{
			StaticString[] names = new StaticString[styleNames != null ? styleNames.Length : 0];
			for (int index = 0; index < names.Length; index++)
			{
				names[index] = new StaticString(styleNames[index]);
			}
			this.SetStyleNames(names);
		}

		public void SetStyleNames(params StaticString[] styleNames)
		{
			this.styleNames = styleNames;
		}

		public void AddTag(StaticString tag, bool instant = false, bool refresh = true)
		{
			if (!this.Tags.Contains(tag))
			{
				this.Tags.Add(tag);
			}
		}

		public void RemoveTag(StaticString tag, bool instant = false, bool refresh = true)
		{
			this.Tags.Remove(tag);
		}

		public void SetAdditionalTag(StaticString tag, bool instant = false)
		{
			this.Tags.Clear();
			if (tag != null)
			{
				this.Tags.Add(tag);
			}
		}

		public void SetAdditionalTags(StaticString tag, bool instant = false)
		{
			this.SetAdditionalTag(tag, instant);
		}

		public void SetAdditionalTags(StaticString[] tags, bool instant = false)
		{
			this.Tags.Clear();
			if (tags != null)
			{
				this.Tags.AddRange(tags);
			}
		}

		public void SetAdditionalTags(ref PerformanceList<StaticString> tags, bool instant = false)
		{
			this.Tags.Clear();
			for (int index = 0; index < tags.Count; index++)
			{
				this.Tags.Add(tags.Data[index]);
			}
		}

		public void SetAdditionalTags(ref PerformanceList<StaticString> tags, StaticString[] additionalTags)
		{
			this.SetAdditionalTags(ref tags, false);
			if (additionalTags != null)
			{
				foreach (StaticString tag in additionalTags)
				{
					this.AddTag(tag);
				}
			}
		}

		public void SetAdditionalTags(ref UIReactivityState reactivityState, bool instant = false)
		{
		}

		public void ClearAdditionalTags(bool includeDefaultStates = false)
		{
			this.additionalTags?.Clear();
		}

		public bool HasTag(StaticString tag)
		{
			return this.additionalTags != null && this.additionalTags.Contains(tag);
		}

		public bool ContainsValue(StaticString identifier)
		{
			return false;
		}

		public void UpdateReactivity(ref UIReactivityState reactivityState, bool instant)
		{
		}
	}
}
