// Stand-in for the engine's Color.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = 1f;
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return this.r;
					case 1: return this.g;
					case 2: return this.b;
					case 3: return this.a;
					default: throw new IndexOutOfRangeException("Invalid Color index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: this.r = value; break;
					case 1: this.g = value; break;
					case 2: this.b = value; break;
					case 3: this.a = value; break;
					default: throw new IndexOutOfRangeException("Invalid Color index!");
				}
			}
		}

		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public float grayscale => 0.299f * this.r + 0.587f * this.g + 0.114f * this.b;
		public Color linear => new Color(Mathf.GammaToLinearSpace(this.r), Mathf.GammaToLinearSpace(this.g), Mathf.GammaToLinearSpace(this.b), this.a);
		public Color gamma => new Color(Mathf.LinearToGammaSpace(this.r), Mathf.LinearToGammaSpace(this.g), Mathf.LinearToGammaSpace(this.b), this.a);
		public float maxColorComponent => Mathf.Max(Mathf.Max(this.r, this.g), this.b);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return LerpUnclamped(a, b, t);
		}

		public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

		public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
		{
			float max = Math.Max(rgbColor.r, Math.Max(rgbColor.g, rgbColor.b));
			float min = Math.Min(rgbColor.r, Math.Min(rgbColor.g, rgbColor.b));
			float delta = max - min;
			V = max;
			S = max > 0f ? delta / max : 0f;
			if (delta <= 0f)
			{
				H = 0f;
				return;
			}
			float h;
			if (rgbColor.r >= max)
			{
				h = (rgbColor.g - rgbColor.b) / delta;
			}
			else if (rgbColor.g >= max)
			{
				h = 2f + (rgbColor.b - rgbColor.r) / delta;
			}
			else
			{
				h = 4f + (rgbColor.r - rgbColor.g) / delta;
			}
			h /= 6f;
			if (h < 0f)
			{
				h += 1f;
			}
			H = h;
		}

		public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);

		public static Color HSVToRGB(float H, float S, float V, bool hdr)
		{
			// Unity also clamps the zero-saturation gray when hdr is false, but this stub returns
			// it early, so a V above 1 passes through unclamped.
			if (S == 0f)
			{
				return new Color(V, V, V, 1f);
			}
			float h = (H - (float)Math.Floor(H)) * 6f;
			int i = (int)Math.Floor(h);
			float f = h - i;
			float p = V * (1f - S);
			float q = V * (1f - S * f);
			float t = V * (1f - S * (1f - f));
			Color c;
			switch (i % 6)
			{
				case 0: c = new Color(V, t, p, 1f); break;
				case 1: c = new Color(q, V, p, 1f); break;
				case 2: c = new Color(p, V, t, 1f); break;
				case 3: c = new Color(p, q, V, 1f); break;
				case 4: c = new Color(t, p, V, 1f); break;
				default: c = new Color(V, p, q, 1f); break;
			}
			if (!hdr)
			{
				c.r = Mathf.Clamp01(c.r);
				c.g = Mathf.Clamp01(c.g);
				c.b = Mathf.Clamp01(c.b);
			}
			return c;
		}

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
		public static Color operator *(float b, Color a) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
		public static Color operator /(Color a, float b) => new Color(a.r / b, a.g / b, a.b / b, a.a / b);
		public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
		public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public override bool Equals(object other) => other is Color c && this.Equals(c);
		public bool Equals(Color other) => this.r == other.r && this.g == other.g && this.b == other.b && this.a == other.a;
		public override int GetHashCode() => ((Vector4)this).GetHashCode();
		public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a);
		public string ToString(string format) => string.Format("RGBA({0}, {1}, {2}, {3})", this.r.ToString(format), this.g.ToString(format), this.b.ToString(format), this.a.ToString(format));
	}
}
