// Stand-in for the engine's immediate-mode GUI: one control recorded in a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUIRecord
	{
		public GUIRecord(string kind, string text, string value, string controlName)
		{
			this.Kind = kind;
			this.Text = text;
			this.Value = value;
			this.ControlName = controlName;
		}

		public string Kind { get; }
		public string Text { get; }
		public string Value { get; }
		public string ControlName { get; }

		public override string ToString()
		{
			return this.Value == null ? this.Kind + ": " + this.Text : this.Kind + ": " + this.Text + " = " + this.Value;
		}
	}
}
