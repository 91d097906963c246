// Stand-in for the engine's ColorUtility, RectTransformUtility, JsonUtility, ISerializationCallbackReceiver and Hash128.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class ColorUtility
	{
		public static string ToHtmlStringRGB(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
		}

		public static string ToHtmlStringRGBA(Color color)
		{
			Color32 c = color;
			return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
		}

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = Color.white;
			if (string.IsNullOrEmpty(htmlString))
			{
				return false;
			}
			string hex = htmlString.StartsWith("#", StringComparison.Ordinal) ? htmlString.Substring(1) : htmlString;
			if (hex.Length == 3 || hex.Length == 4)
			{
				string expanded = string.Empty;
				foreach (char ch in hex)
				{
					expanded += new string(ch, 2);
				}
				hex = expanded;
			}
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
			{
				switch (htmlString.ToLowerInvariant())
				{
					case "red": color = Color.red; return true;
					case "green": color = Color.green; return true;
					case "blue": color = Color.blue; return true;
					case "white": color = Color.white; return true;
					case "black": color = Color.black; return true;
					case "yellow": color = Color.yellow; return true;
					case "cyan": color = Color.cyan; return true;
					case "magenta": color = Color.magenta; return true;
					case "grey":
					case "gray": color = Color.gray; return true;
					default: return false;
				}
			}
			if (hex.Length == 6)
			{
				value = (value << 8) | 0xFF;
			}
			color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
			return true;
		}
	}

	public sealed class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (rect == null || !ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local))
			{
				return false;
			}
			return rect.rect.Contains(local);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0f);
			return true;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas)
		{
			return point;
		}

		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
		{
			return rectTransform.rect;
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			return obj == null ? string.Empty : Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
		}

		public static object FromJson(string json, Type type)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			Newtonsoft.Json.JsonConvert.PopulateObject(json, objectToOverwrite);
		}
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}

	[Serializable]
	public struct Hash128 : IComparable<Hash128>, IEquatable<Hash128>
	{
		private ulong u64_0;
		private ulong u64_1;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			this.u64_0 = ((ulong)u32_1 << 32) | u32_0;
			this.u64_1 = ((ulong)u32_3 << 32) | u32_2;
		}

		public Hash128(ulong u64_0, ulong u64_1)
		{
			this.u64_0 = u64_0;
			this.u64_1 = u64_1;
		}

		public bool isValid => this.u64_0 != 0 || this.u64_1 != 0;

		public static Hash128 Parse(string hashString)
		{
			string hex = (hashString ?? string.Empty).PadRight(32, '0');
			ulong a = ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			ulong b = ulong.Parse(hex.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return new Hash128(a, b);
		}

		public static Hash128 Compute(string data)
		{
			Hash128 hash = default(Hash128);
			hash.Append(data);
			return hash;
		}

		public void Append(string data)
		{
			foreach (char c in data ?? string.Empty)
			{
				this.u64_0 = (this.u64_0 ^ c) * 1099511628211UL;
				this.u64_1 = (this.u64_1 + c + (this.u64_0 >> 7)) * 14029467366897019727UL;
			}
		}

		public void Append(int val)
		{
			this.Append(val.ToString(CultureInfo.InvariantCulture));
		}

		public override string ToString() => this.u64_0.ToString("x16") + this.u64_1.ToString("x16");
		public int CompareTo(Hash128 rhs) => this.u64_0 != rhs.u64_0 ? this.u64_0.CompareTo(rhs.u64_0) : this.u64_1.CompareTo(rhs.u64_1);
		public bool Equals(Hash128 obj) => this.u64_0 == obj.u64_0 && this.u64_1 == obj.u64_1;
		public override bool Equals(object obj) => obj is Hash128 other && this.Equals(other);
		public override int GetHashCode() => this.u64_0.GetHashCode() ^ this.u64_1.GetHashCode();
		public static bool operator ==(Hash128 hash1, Hash128 hash2) => hash1.Equals(hash2);
		public static bool operator !=(Hash128 hash1, Hash128 hash2) => !hash1.Equals(hash2);
		public static bool operator <(Hash128 x, Hash128 y) => x.CompareTo(y) < 0;
		public static bool operator >(Hash128 x, Hash128 y) => x.CompareTo(y) > 0;
	}
}
