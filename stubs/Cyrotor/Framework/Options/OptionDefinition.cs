// Stand-in for the framework's option definition: named states, a default and an optional random state.
using System;

namespace Cyrotor.Framework.Options
{
	[Serializable]
	public class OptionDefinition : DatatableElement
	{
		public OptionState[] States = new OptionState[0];

		public string Default;

		public string RandomState;

		public bool CanBeRandomized;

		public bool HasPreset;

		public bool IsEditableInGame;

		public string Key;
	}

	[Serializable]
	public class OptionState
	{
		public static readonly OptionState Null = new OptionState(null);

		public OptionState()
		{
		}

		public OptionState(string value)
		{
			this.Value = value;
		}

		public string Value;

		public System.Collections.Generic.KeyValuePair<string, string>[] KeyValuePairs;

		public override string ToString()
		{
			return this.Value ?? string.Empty;
		}
	}

	[Flags]
	public enum OptionVisibilityState
	{
		Visible = 0,
		Hidden = 1,
		Disabled = 2,
		Hosting = 4
	}
}
