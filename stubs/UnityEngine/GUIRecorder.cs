// Stand-in for the engine's GUIRecorder.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUIRecorder
	{
		private static readonly List<GUIRecord> current = new List<GUIRecord>();
		private static readonly List<string> pendingClicks = new List<string>();
		private static readonly Dictionary<string, string> pendingTexts = new Dictionary<string, string>();
		private static List<GUIRecord> lastFrame = new List<GUIRecord>();
		private static bool recording;
		private static bool inputPass;
		private static string nextControlName;

		public static IReadOnlyList<GUIRecord> LastFrame => lastFrame;

		internal static string FocusedControl { get; set; }

		public static IReadOnlyList<GUIRecord> Current => current;

		public static void Click(string text)
		{
			pendingClicks.Add(text);
		}

		public static void SetText(string controlNameOrCurrentText, string newText)
		{
			pendingTexts[controlNameOrCurrentText ?? string.Empty] = newText;
		}

		public static bool Drew(string text)
		{
			foreach (GUIRecord record in lastFrame)
			{
				if (record.Text == text)
				{
					return true;
				}
			}
			return false;
		}

		internal static bool HasPendingInput => pendingClicks.Count > 0 || pendingTexts.Count > 0;

		internal static void BeginPass(EventType type)
		{
			recording = type == EventType.Repaint;
			inputPass = type == EventType.MouseUp;
			nextControlName = null;
			if (recording)
			{
				current.Clear();
			}
		}

		internal static void EndFrame()
		{
			lastFrame = new List<GUIRecord>(current);
			recording = false;
			inputPass = false;
		}

		internal static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		private static string TakeControlName()
		{
			string name = nextControlName;
			nextControlName = null;
			return name;
		}

		internal static void Record(string kind, string text, string value)
		{
			string controlName = TakeControlName();
			if (recording)
			{
				current.Add(new GUIRecord(kind, text ?? string.Empty, value, controlName));
			}
		}

		internal static bool Clicked(string kind, string text, string value)
		{
			string controlName = TakeControlName();
			if (recording)
			{
				current.Add(new GUIRecord(kind, text ?? string.Empty, value, controlName));
			}
			if (!inputPass || !GUI.enabled)
			{
				return false;
			}
			int index = pendingClicks.IndexOf(text ?? string.Empty);
			if (index < 0 && controlName != null)
			{
				index = pendingClicks.IndexOf(controlName);
			}
			if (index < 0)
			{
				return false;
			}
			pendingClicks.RemoveAt(index);
			GUI.changed = true;
			return true;
		}

		internal static string EditedText(string kind, string text)
		{
			string controlName = TakeControlName();
			string result = text ?? string.Empty;
			if (inputPass && GUI.enabled)
			{
				if (controlName != null && pendingTexts.TryGetValue(controlName, out string byName))
				{
					pendingTexts.Remove(controlName);
					result = byName;
					GUI.changed = true;
					FocusedControl = controlName;
				}
				else if (pendingTexts.TryGetValue(result, out string byText))
				{
					pendingTexts.Remove(result);
					result = byText;
					GUI.changed = true;
				}
			}
			if (recording)
			{
				current.Add(new GUIRecord(kind, result, result, controlName));
			}
			return result;
		}

		internal static int Selected(string kind, int selected, string[] texts)
		{
			string controlName = TakeControlName();
			if (recording)
			{
				string value = texts != null && selected >= 0 && selected < texts.Length ? texts[selected] : selected.ToString();
				current.Add(new GUIRecord(kind, texts == null ? string.Empty : string.Join("|", texts), value, controlName));
			}
			if (!inputPass || !GUI.enabled || texts == null)
			{
				return selected;
			}
			for (int i = 0; i < texts.Length; i++)
			{
				int index = pendingClicks.IndexOf(texts[i]);
				if (index >= 0)
				{
					pendingClicks.RemoveAt(index);
					GUI.changed = true;
					return i;
				}
			}
			return selected;
		}

		internal static void ClearPendingInput()
		{
			pendingClicks.Clear();
			pendingTexts.Clear();
		}

		internal static void Reset()
		{
			FocusedControl = null;
			current.Clear();
			lastFrame = new List<GUIRecord>();
			pendingClicks.Clear();
			pendingTexts.Clear();
		}
	}
}
