// Stand-in for the engine's GUISkin and GUISettings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public sealed class GUISkin : ScriptableObject
	{
		private readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public Font font { get; set; }
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
		public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
		public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
		public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle verticalSlider { get; set; } = new GUIStyle { name = "verticalslider" };
		public GUIStyle verticalSliderThumb { get; set; } = new GUIStyle { name = "verticalsliderthumb" };
		public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
		public GUIStyle horizontalScrollbarLeftButton { get; set; } = new GUIStyle { name = "horizontalscrollbarleftbutton" };
		public GUIStyle horizontalScrollbarRightButton { get; set; } = new GUIStyle { name = "horizontalscrollbarrightbutton" };
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
		public GUIStyle verticalScrollbarUpButton { get; set; } = new GUIStyle { name = "verticalscrollbarupbutton" };
		public GUIStyle verticalScrollbarDownButton { get; set; } = new GUIStyle { name = "verticalscrollbardownbutton" };
		public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
		public GUISettings settings { get; } = new GUISettings();

		/// <summary>
		/// Only these sixteen styles are searched and enumerated; the four scrollbar button styles
		/// are left out, so FindStyle never matches their names.
		/// </summary>
		private IEnumerable<GUIStyle> BuiltIn()
		{
			yield return this.box;
			yield return this.label;
			yield return this.textField;
			yield return this.textArea;
			yield return this.button;
			yield return this.toggle;
			yield return this.window;
			yield return this.horizontalSlider;
			yield return this.horizontalSliderThumb;
			yield return this.verticalSlider;
			yield return this.verticalSliderThumb;
			yield return this.horizontalScrollbar;
			yield return this.horizontalScrollbarThumb;
			yield return this.verticalScrollbar;
			yield return this.verticalScrollbarThumb;
			yield return this.scrollView;
		}

		public GUIStyle FindStyle(string styleName)
		{
			if (string.IsNullOrEmpty(styleName))
			{
				return null;
			}
			foreach (GUIStyle style in this.BuiltIn())
			{
				if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
				{
					return style;
				}
			}
			if (this.customStyles != null)
			{
				foreach (GUIStyle style in this.customStyles)
				{
					if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
					{
						return style;
					}
				}
			}
			this.styles.TryGetValue(styleName, out GUIStyle found);
			return found;
		}

		/// <summary>
		/// Unity logs a warning and returns an error style for an unknown name; this stub instead
		/// makes a new style with that name and stores it, so later FindStyle calls return it. A
		/// null or empty name gives a fresh style that is never stored.
		/// </summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle found = this.FindStyle(styleName);
			if (found != null)
			{
				return found;
			}
			GUIStyle created = new GUIStyle { name = styleName ?? string.Empty };
			if (!string.IsNullOrEmpty(styleName))
			{
				this.styles[styleName] = created;
			}
			return created;
		}

		public IEnumerator<GUIStyle> GetEnumerator()
		{
			foreach (GUIStyle style in this.BuiltIn())
			{
				yield return style;
			}
			foreach (GUIStyle style in this.customStyles ?? new GUIStyle[0])
			{
				yield return style;
			}
		}
	}

	[Serializable]
	public sealed class GUISettings
	{
		public bool doubleClickSelectsWord { get; set; } = true;
		public bool tripleClickSelectsLine { get; set; } = true;
		public Color cursorColor { get; set; } = Color.white;
		public float cursorFlashSpeed { get; set; } = -1f;
		public Color selectionColor { get; set; } = new Color(0.5f, 0.5f, 1f);
	}
}
