// Stand-in for the engine's Gradient, GradientColorKey and GradientAlphaKey.
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// Unity caps each key array at eight keys; these arrays keep any number of keys, sorted by
		/// time when set.
		/// </summary>
		private GradientColorKey[] colorKeyArray = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] alphaKeyArray = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientColorKey[] colorKeys
		{
			get => (GradientColorKey[])this.colorKeyArray.Clone();
			set => this.colorKeyArray = Sorted(value ?? new GradientColorKey[0]);
		}

		public GradientAlphaKey[] alphaKeys
		{
			get => (GradientAlphaKey[])this.alphaKeyArray.Clone();
			set => this.alphaKeyArray = Sorted(value ?? new GradientAlphaKey[0]);
		}

		public GradientMode mode { get; set; }

		private static GradientColorKey[] Sorted(GradientColorKey[] keys)
		{
			GradientColorKey[] copy = (GradientColorKey[])keys.Clone();
			Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
			return copy;
		}

		private static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] copy = (GradientAlphaKey[])keys.Clone();
			Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
			return copy;
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color color = Color.white;
			GradientColorKey[] ck = this.colorKeyArray;
			if (ck.Length > 0)
			{
				color = ck[0].color;
				if (time >= ck[ck.Length - 1].time)
				{
					color = ck[ck.Length - 1].color;
				}
				else
				{
					for (int i = 0; i < ck.Length - 1; i++)
					{
						if (time >= ck[i].time && time < ck[i + 1].time)
						{
							float t = this.mode == GradientMode.Fixed ? 1f : Mathf.InverseLerp(ck[i].time, ck[i + 1].time, time);
							color = this.mode == GradientMode.Fixed ? ck[i + 1].color : Color.Lerp(ck[i].color, ck[i + 1].color, t);
							break;
						}
					}
				}
			}
			float alpha = 1f;
			GradientAlphaKey[] ak = this.alphaKeyArray;
			if (ak.Length > 0)
			{
				alpha = ak[0].alpha;
				if (time >= ak[ak.Length - 1].time)
				{
					alpha = ak[ak.Length - 1].alpha;
				}
				else
				{
					for (int i = 0; i < ak.Length - 1; i++)
					{
						if (time >= ak[i].time && time < ak[i + 1].time)
						{
							alpha = this.mode == GradientMode.Fixed ? ak[i + 1].alpha : Mathf.Lerp(ak[i].alpha, ak[i + 1].alpha, Mathf.InverseLerp(ak[i].time, ak[i + 1].time, time));
							break;
						}
					}
				}
			}
			color.a = alpha;
			return color;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			this.color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}
}
