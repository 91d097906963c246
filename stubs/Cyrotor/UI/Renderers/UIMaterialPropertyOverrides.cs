// Stand-in for the maker's UI material property overrides: holds the values set on them.
using System.Collections.Generic;

namespace Cyrotor.UI.Renderers
{
	public class UIMaterialPropertyOverrides
	{
		private static int nextAtomIndex;

		private readonly Dictionary<string, float> floatValues = new Dictionary<string, float>();

		private UIAtomId atomId = UIAtomId.Invalid;

		public void SetFloatValue(StaticString name, float value)
		{
			this.floatValues[name.ToString()] = value;
		}

		public float GetFloatValue(StaticString name)
		{
			return this.floatValues.TryGetValue(name.ToString(), out float value) ? value : 0f;
		}

		public UIAtomId GetAtomId(object materialIds = null)
		{
			if (!this.atomId.IsValid)
			{
				this.atomId = new UIAtomId(nextAtomIndex++);
			}

			return this.atomId;
		}
	}
}
