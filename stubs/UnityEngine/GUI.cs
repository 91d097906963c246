// Stand-in for the engine's GUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs a frame of OnGUI passes and turns each control call into a GUIRecorder entry instead of
	/// drawing. RunFrame sets Event.current for each pass and then sends OnGUI. Button and Toggle
	/// answers come from GUIRecorder.Clicked and text fields from EditedText, so results depend on
	/// what the recorder holds. Layout, group, clip and texture calls do nothing.
	/// </summary>
	public class GUI
	{
		private static GUISkin skinValue;

		public delegate void WindowFunction(int id);

		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static string tooltip { get; set; } = string.Empty;

		public static GUISkin skin
		{
			get
			{
				if (skinValue == null)
				{
					skinValue = ScriptableObject.CreateInstance<GUISkin>();
				}
				return skinValue;
			}
			set
			{
				skinValue = value;
			}
		}

		internal static void RunFrame()
		{
			GUIRecorder.BeginPass(EventType.Layout);
			RunPass(EventType.Layout);
			// Input is checked before the passes below, because the MouseUp branch clears the
			// pending input. When any input was present, a second Layout pass runs after the input
			// passes and before Repaint.
			bool hadInput = GUIRecorder.HasPendingInput || Input.KeyEvents.Count > 0;
			if (GUIRecorder.HasPendingInput)
			{
				GUIRecorder.BeginPass(EventType.MouseUp);
				RunPass(EventType.MouseUp);
				GUIRecorder.ClearPendingInput();
			}
			foreach (KeyValuePair<KeyCode, bool> key in Input.KeyEvents)
			{
				EventType type = key.Value ? EventType.KeyDown : EventType.KeyUp;
				GUIRecorder.BeginPass(type);
				RunPass(type, key.Key);
			}
			if (hadInput)
			{
				GUIRecorder.BeginPass(EventType.Layout);
				RunPass(EventType.Layout);
			}
			GUIRecorder.BeginPass(EventType.Repaint);
			RunPass(EventType.Repaint);
			GUIRecorder.EndFrame();
			Event.current = null;
		}

		private static void RunPass(EventType type, KeyCode keyCode = KeyCode.None)
		{
			// Each pass gets a fresh event that carries only its type and key code, so mouse
			// position, modifiers and character stay at their defaults.
			Event.current = new Event { type = type, keyCode = keyCode };
			enabled = true;
			changed = false;
			color = Color.white;
			backgroundColor = Color.white;
			contentColor = Color.white;
			matrix = Matrix4x4.identity;
			GUILayout.ResetPass();
			Engine.RunMessage("OnGUI");
		}

		private static string Text(GUIContent content)
		{
			return content?.text ?? string.Empty;
		}

		public static void Label(Rect position, string text)
		{
			GUIRecorder.Record("Label", text, null);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			GUIRecorder.Record("Label", text, null);
		}

		public static void Label(Rect position, GUIContent content)
		{
			GUIRecorder.Record("Label", Text(content), null);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			GUIRecorder.Record("Label", Text(content), null);
		}

		public static void Label(Rect position, Texture image)
		{
			GUIRecorder.Record("Image", image?.name, null);
		}

		public static void Box(Rect position, string text)
		{
			GUIRecorder.Record("Box", text, null);
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			GUIRecorder.Record("Box", text, null);
		}

		public static void Box(Rect position, GUIContent content)
		{
			GUIRecorder.Record("Box", Text(content), null);
		}

		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
			GUIRecorder.Record("Box", Text(content), null);
		}

		public static void Box(Rect position, Texture image)
		{
			GUIRecorder.Record("Box", image?.name, null);
		}

		public static bool Button(Rect position, string text)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return GUIRecorder.Clicked("Button", Text(content), null);
		}

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			return GUIRecorder.Clicked("Button", Text(content), null);
		}

		public static bool Button(Rect position, Texture image)
		{
			return GUIRecorder.Clicked("Button", image?.name, null);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return GUIRecorder.Clicked("Button", image?.name, null);
		}

		public static bool RepeatButton(Rect position, string text)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool RepeatButton(Rect position, string text, GUIStyle style)
		{
			return GUIRecorder.Clicked("Button", text, null);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			// A click reported for this toggle flips the value, for example true becomes false.
			// Otherwise the value comes back unchanged.
			return GUIRecorder.Clicked("Toggle", text, value.ToString()) ? !value : value;
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			return GUIRecorder.Clicked("Toggle", text, value.ToString()) ? !value : value;
		}

		public static bool Toggle(Rect position, bool value, GUIContent content)
		{
			return GUIRecorder.Clicked("Toggle", Text(content), value.ToString()) ? !value : value;
		}

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			return GUIRecorder.Clicked("Toggle", Text(content), value.ToString()) ? !value : value;
		}

		public static string TextField(Rect position, string text)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		/// <summary>
		/// maxLength is ignored here, unlike Unity, which cuts the text to that length.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			return GUIRecorder.EditedText("TextField", text);
		}

		public static string TextArea(Rect position, string text)
		{
			return GUIRecorder.EditedText("TextArea", text);
		}

		public static string TextArea(Rect position, string text, GUIStyle style)
		{
			return GUIRecorder.EditedText("TextArea", text);
		}

		public static string PasswordField(Rect position, string password, char maskChar)
		{
			return GUIRecorder.EditedText("PasswordField", password);
		}

		public static int Toolbar(Rect position, int selected, string[] texts)
		{
			return GUIRecorder.Selected("Toolbar", selected, texts);
		}

		public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style)
		{
			return GUIRecorder.Selected("Toolbar", selected, texts);
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			return GUIRecorder.Selected("SelectionGrid", selected, texts);
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
		{
			return GUIRecorder.Selected("SelectionGrid", selected, texts);
		}

		/// <summary>
		/// The slider is recorded but never moved: the value comes back as passed, where Unity
		/// changes it on drag.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			GUIRecorder.Record("Slider", string.Empty, value.ToString());
			return value;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			GUIRecorder.Record("Slider", string.Empty, value.ToString());
			return value;
		}

		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue)
		{
			GUIRecorder.Record("Slider", string.Empty, value.ToString());
			return value;
		}

		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue)
		{
			return value;
		}

		public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue)
		{
			return value;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
		{
		}

		public static void SetNextControlName(string name)
		{
			GUIRecorder.SetNextControlName(name);
		}

		public static string GetNameOfFocusedControl()
		{
			return GUIRecorder.FocusedControl ?? string.Empty;
		}

		public static void FocusControl(string name)
		{
			GUIRecorder.FocusedControl = name;
		}

		public static void FocusWindow(int windowID)
		{
		}

		public static void BringWindowToFront(int windowID)
		{
		}

		public static void UnfocusWindow()
		{
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			return DrawWindow(id, clientRect, func, text);
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			return DrawWindow(id, clientRect, func, text);
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content)
		{
			return DrawWindow(id, clientRect, func, Text(content));
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent title, GUIStyle style)
		{
			return DrawWindow(id, clientRect, func, Text(title));
		}

		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text)
		{
			return DrawWindow(id, clientRect, func, text);
		}

		internal static Rect DrawWindow(int id, Rect clientRect, WindowFunction func, string text)
		{
			// The window function runs at once with the given id, and the rectangle comes back
			// unchanged, so windows never move.
			GUIRecorder.Record("Window", text, null);
			func?.Invoke(id);
			return clientRect;
		}

		public static void DragWindow()
		{
		}

		public static void DragWindow(Rect position)
		{
		}

		public static void BeginGroup(Rect position)
		{
		}

		public static void BeginGroup(Rect position, GUIStyle style)
		{
		}

		public static void BeginGroup(Rect position, string text, GUIStyle style)
		{
		}

		public static void EndGroup()
		{
		}

		public static void BeginClip(Rect position)
		{
		}

		public static void EndClip()
		{
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void EndScrollView(bool handleScrollWheel)
		{
		}

		public static void ScrollTo(Rect position)
		{
		}

		public class Scope : IDisposable
		{
			public void Dispose()
			{
			}
		}

		public class GroupScope : Scope
		{
			public GroupScope(Rect position)
			{
			}
		}
	}
}
