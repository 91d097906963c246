// Stand-in for the engine's GUILayout.
using System;

namespace UnityEngine
{
	public class GUILayout
	{
		internal static void ResetPass()
		{
		}

		private static string Text(GUIContent content)
		{
			return content?.text ?? string.Empty;
		}

		/// <summary>
		/// Unity draws the label. This stub draws nothing, ignores style and options, and only
		/// records the text for the repaint pass.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Label", text, null);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Label", text, null);
		}

		public static void Label(GUIContent content, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Label", Text(content), null);
		}

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Label", Text(content), null);
		}

		public static void Label(Texture image, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Image", image?.name, null);
		}

		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Image", image?.name, null);
		}

		public static void Box(string text, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Box", text, null);
		}

		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Box", text, null);
		}

		public static void Box(GUIContent content, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Box", Text(content), null);
		}

		public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Box", Text(content), null);
		}

		public static void Box(Texture image, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Box", image?.name, null);
		}

		/// <summary>
		/// Unity returns true when the user clicks the button. Here the result comes only from
		/// GUIRecorder.Clicked, and style and options are ignored.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool Button(GUIContent content, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", Text(content), null);
		}

		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", Text(content), null);
		}

		public static bool Button(Texture image, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", image?.name, null);
		}

		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", image?.name, null);
		}

		/// <summary>
		/// Unity returns true on every frame the button is held down. This stub treats it as a
		/// single click and records it under the kind Button, the same as Button.
		/// </summary>
		public static bool RepeatButton(string text, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool RepeatButton(GUIContent content, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Button", Text(content), null);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Toggle", text, value.ToString()) ? !value : value;
		}

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Toggle", text, value.ToString()) ? !value : value;
		}

		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Toggle", Text(content), value.ToString()) ? !value : value;
		}

		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Toggle", Text(content), value.ToString()) ? !value : value;
		}

		public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options)
		{
			return GUIRecorder.Clicked("Toggle", image?.name, value.ToString()) ? !value : value;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		/// <summary>
		/// Unity caps the text at maxLength characters. This stub ignores maxLength and returns the
		/// text unshortened.
		/// </summary>
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextArea", text);
		}

		public static string TextArea(string text, int maxLength, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextArea", text);
		}

		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("TextArea", text);
		}

		/// <summary>
		/// Unity shows maskChar in place of each character. This stub ignores maskChar and records
		/// the password itself as the control's text.
		/// </summary>
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("PasswordField", password);
		}

		public static string PasswordField(string password, char maskChar, int maxLength, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("PasswordField", password);
		}

		public static string PasswordField(string password, char maskChar, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.EditedText("PasswordField", password);
		}

		/// <summary>
		/// Unity returns the index of the button the user clicks. Here GUIRecorder.Selected decides
		/// the result, and style and options are ignored.
		/// </summary>
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("Toolbar", selected, texts);
		}

		public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("Toolbar", selected, texts);
		}

		public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("Toolbar", selected, Texts(contents));
		}

		public static int Toolbar(int selected, GUIContent[] contents, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("Toolbar", selected, Texts(contents));
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("SelectionGrid", selected, texts);
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("SelectionGrid", selected, texts);
		}

		public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("SelectionGrid", selected, Texts(content));
		}

		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIRecorder.Selected("SelectionGrid", selected, Texts(contents));
		}

		private static string[] Texts(GUIContent[] contents)
		{
			if (contents == null)
			{
				return null;
			}
			string[] texts = new string[contents.Length];
			for (int i = 0; i < contents.Length; i++)
			{
				texts[i] = contents[i]?.text ?? string.Empty;
			}
			return texts;
		}

		/// <summary>
		/// Unity lets the user drag the thumb between leftValue and rightValue. This stub ignores
		/// the range and always returns value unchanged.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Slider", string.Empty, value.ToString());
			return value;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Slider", string.Empty, value.ToString());
			return value;
		}

		public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Slider", string.Empty, value.ToString());
			return value;
		}

		/// <summary>
		/// Unity lets the user drag the scrollbar. This stub records nothing and always returns
		/// value unchanged.
		/// </summary>
		public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}

		public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, params GUILayoutOption[] options)
		{
			return value;
		}

		/// <summary>
		/// Unity inserts layout space here. This stub does nothing, and the Begin and End group
		/// calls below likewise lay nothing out.
		/// </summary>
		public static void Space(float pixels)
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Group", text, null);
		}

		public static void BeginHorizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Group", Text(content), null);
		}

		/// <summary>
		/// Unity draws the image as the group's background. This stub ignores it and, unlike the
		/// text overloads, records nothing.
		/// </summary>
		public static void BeginHorizontal(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Group", text, null);
		}

		public static void BeginVertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecorder.Record("Group", Text(content), null);
		}

		public static void BeginVertical(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void BeginArea(Rect screenRect, string text)
		{
			GUIRecorder.Record("Group", text, null);
		}

		public static void BeginArea(Rect screenRect, GUIStyle style)
		{
		}

		public static void BeginArea(Rect screenRect, string text, GUIStyle style)
		{
			GUIRecorder.Record("Group", text, null);
		}

		public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
		{
			GUIRecorder.Record("Group", Text(content), null);
		}

		public static void EndArea()
		{
		}

		/// <summary>
		/// Unity returns the scroll position after the user scrolls. This stub always returns
		/// scrollPosition unchanged.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return GUI.DrawWindow(id, screenRect, func, text);
		}

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.DrawWindow(id, screenRect, func, text);
		}

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options)
		{
			return GUI.DrawWindow(id, screenRect, func, Text(content));
		}

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.DrawWindow(id, screenRect, func, Text(content));
		}

		public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
		public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(GUILayoutOption.Type.minWidth, minWidth);
		public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(GUILayoutOption.Type.maxWidth, maxWidth);
		public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height);
		public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption(GUILayoutOption.Type.minHeight, minHeight);
		public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption(GUILayoutOption.Type.maxHeight, maxHeight);
		public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchWidth, expand ? 1 : 0);
		public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchHeight, expand ? 1 : 0);

		public class HorizontalScope : GUI.Scope
		{
			public HorizontalScope(params GUILayoutOption[] options)
			{
			}

			public HorizontalScope(GUIStyle style, params GUILayoutOption[] options)
			{
			}

			public HorizontalScope(string text, GUIStyle style, params GUILayoutOption[] options)
			{
				GUIRecorder.Record("Group", text, null);
			}

			public HorizontalScope(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
			{
				GUIRecorder.Record("Group", content?.text, null);
			}
		}

		public class VerticalScope : GUI.Scope
		{
			public VerticalScope(params GUILayoutOption[] options)
			{
			}

			public VerticalScope(GUIStyle style, params GUILayoutOption[] options)
			{
			}

			public VerticalScope(string text, GUIStyle style, params GUILayoutOption[] options)
			{
				GUIRecorder.Record("Group", text, null);
			}

			public VerticalScope(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
			{
				GUIRecorder.Record("Group", content?.text, null);
			}
		}

		public class AreaScope : GUI.Scope
		{
			public AreaScope(Rect screenRect)
			{
			}

			public AreaScope(Rect screenRect, string text)
			{
				GUIRecorder.Record("Group", text, null);
			}

			public AreaScope(Rect screenRect, string text, GUIStyle style)
			{
				GUIRecorder.Record("Group", text, null);
			}
		}

		public class ScrollViewScope : GUI.Scope
		{
			public ScrollViewScope(Vector2 scrollPosition, params GUILayoutOption[] options)
			{
				this.scrollPosition = scrollPosition;
			}

			public ScrollViewScope(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
			{
				this.scrollPosition = scrollPosition;
			}

			public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
			{
				this.scrollPosition = scrollPosition;
			}

			public ScrollViewScope(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
			{
				this.scrollPosition = scrollPosition;
			}

			public Vector2 scrollPosition { get; }
			public bool handleScrollWheel { get; set; } = true;
		}
	}
}
