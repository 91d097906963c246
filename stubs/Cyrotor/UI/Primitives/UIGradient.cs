// Stand-in for the maker's UI gradient: holds its keys (a new one goes from white to white, as the engine's) and evaluates colours.
using System;
using UnityEngine;

namespace Cyrotor.UI
{
	[Serializable]
	public class UIGradient : ICloneable
	{
		private static int nextAtomIndex;

		private UIAtomId atomId = UIAtomId.Invalid;

		public UIGradient()
		{
			this.ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			this.AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		public enum OrientationMode
		{
			Horizontal,
			Vertical,
			Line,
			Radial,
			GradientLineAngle,
		}

		public GradientColorKey[] ColorKeys { get; set; }

		public GradientAlphaKey[] AlphaKeys { get; set; }

		public OrientationMode Orientation { get; set; }

		public float LineAngle { get; set; }

		public Vector2 RadialPosition { get; set; }

		public int BufferVersion { get; private set; }

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.ColorKeys = colorKeys ?? new GradientColorKey[0];
			this.AlphaKeys = alphaKeys ?? new GradientAlphaKey[0];
			this.InvalidateBufferContent();
		}

		public Color Evaluate(float time)
		{
			Color color = Color.white;
			if (this.ColorKeys.Length > 0)
			{
				color = this.ColorKeys[this.ColorKeys.Length - 1].color;
				for (int index = 0; index < this.ColorKeys.Length; index++)
				{
					if (time <= this.ColorKeys[index].time)
					{
						if (index == 0)
						{
							color = this.ColorKeys[0].color;
						}
						else
						{
							GradientColorKey previous = this.ColorKeys[index - 1];
							GradientColorKey next = this.ColorKeys[index];
							float range = next.time - previous.time;
							float ratio = range > 0f ? (time - previous.time) / range : 0f;
							color = new Color(
								previous.color.r + ((next.color.r - previous.color.r) * ratio),
								previous.color.g + ((next.color.g - previous.color.g) * ratio),
								previous.color.b + ((next.color.b - previous.color.b) * ratio),
								1f);
						}

						break;
					}
				}
			}

			float alpha = 1f;
			if (this.AlphaKeys.Length > 0)
			{
				alpha = this.AlphaKeys[this.AlphaKeys.Length - 1].alpha;
				for (int index = 0; index < this.AlphaKeys.Length; index++)
				{
					if (time <= this.AlphaKeys[index].time)
					{
						if (index == 0)
						{
							alpha = this.AlphaKeys[0].alpha;
						}
						else
						{
							GradientAlphaKey previous = this.AlphaKeys[index - 1];
							GradientAlphaKey next = this.AlphaKeys[index];
							float range = next.time - previous.time;
							float ratio = range > 0f ? (time - previous.time) / range : 0f;
							alpha = previous.alpha + ((next.alpha - previous.alpha) * ratio);
						}

						break;
					}
				}
			}

			return new Color(color.r, color.g, color.b, alpha);
		}

		public void InvalidateBufferContent()
		{
			this.BufferVersion++;
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		public UIAtomId GetAtomId()
		{
			if (!this.atomId.IsValid)
			{
				this.atomId = new UIAtomId(nextAtomIndex++);
			}

			return this.atomId;
		}

		[Serializable]
		public struct Reference
		{
			[SerializeField]
			private UIGradient value;

			public UIGradient GetValue()
			{
				return this.value;
			}

			public void SetValue(UIGradient gradient)
			{
				this.value = gradient;
			}
		}
	}
}
