// Stand-in for the maker's UI material modifier: holds the material values set on it.
using System.Collections.Generic;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.UI.Renderers
{
	public class UIMaterialModifier : UIComponent
	{
		public UIStyleController StyleController;

		private static readonly StaticString AlphaName = new StaticString("Alpha");

		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public float GetAlpha()
		{
			return this.GetFloat(AlphaName, 1f);
		}

		public void SetAlpha(float alpha)
		{
			this.SetValue(AlphaName, alpha);
		}

		public void SetColor(Color color)
		{
			this.values["Color"] = color;
		}

		public void SetValue(StaticString name, float value)
		{
			this.values[name.ToString()] = value;
		}

		public float GetFloat(StaticString name)
		{
			return this.GetFloat(name, 0f);
		}

		public void SetVector4(StaticString name, Vector4 value)
		{
			this.values[name.ToString()] = value;
		}

		public Vector4? GetVector4(StaticString name)
		{
			return this.values.TryGetValue(name.ToString(), out object value) && value is Vector4 vector ? vector : (Vector4?)null;
		}

		private float GetFloat(StaticString name, float defaultValue)
		{
			return this.values.TryGetValue(name.ToString(), out object value) && value is float number ? number : defaultValue;
		}
	}
}
