// Stand-in for the graphics layer's inspector attributes (conditional display, layer field, change notification).
using System;

namespace Cyrotor.Graphics.Tools
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
	public class ConditionalHideAttribute : Attribute
	{
		public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
		{
			this.ConditionalSourceField = conditionalSourceField;
			this.HideInInspector = hideInInspector;
		}

		public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector, int indentLevel, string tooltip)
			: this(conditionalSourceField, hideInInspector)
		{
			this.IndentLevel = indentLevel;
			this.Tooltip = tooltip;
		}

		public string ConditionalSourceField { get; private set; }

		public bool HideInInspector { get; private set; }

		public int IndentLevel { get; private set; }

		public string Tooltip { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class UnityLayerAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class SendMessageOnEditorPropertyChangeAttribute : Attribute
	{
		public SendMessageOnEditorPropertyChangeAttribute(string methodName)
		{
			this.MethodName = methodName;
		}

		public string MethodName { get; private set; }
	}
}
