// Stand-in for the maker's UI label: holds its text, colour and layout settings.
using System;
using UnityEngine;

namespace Cyrotor.UI.Renderers
{
	public class UILabel : UIRenderer
	{
		private string text = string.Empty;

		private RectMargins margins;

		public event Action<UILabel> TextChange;

		public string Text
		{
			get
			{
				return this.text;
			}

			set
			{
				string newText = value ?? string.Empty;
				if (this.text != newText)
				{
					this.text = newText;
					this.TextChange?.Invoke(this);
				}
			}
		}

		public Color Color { get; set; } = Color.white;

		public RectMargins Margins
		{
			get
			{
				return this.margins;
			}

			set
			{
				this.margins = value;
			}
		}

		public int MaximumLines { get; set; } = -1;

		public bool AutoAdjustWidth { get; set; }

		public bool AutoAdjustHeight { get; set; }

		public float AutoAdjustWidthMin { get; set; }

		public float AutoAdjustWidthMax { get; set; } = float.MaxValue;

		public bool InterpreteRichText { get; set; }

		public bool ForceCaps { get; set; }

		public float FontSize { get; set; } = 14f;

		public float TextWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in this.text.Split('\n'))
				{
					longest = Math.Max(longest, line.Length);
				}

				return longest * this.FontSize * 0.5f;
			}
		}

		public float TextHeight
		{
			get
			{
				return this.text.Length == 0 ? 0f : this.text.Split('\n').Length * this.FontSize * 1.2f;
			}
		}

		public float TextWidthWithMargins
		{
			get
			{
				return this.TextWidth + this.margins.Left + this.margins.Right;
			}
		}

		public float TextHeightWithMargins
		{
			get
			{
				return this.TextHeight + this.margins.Top + this.margins.Bottom;
			}
		}

		public int LocalizationVersion { get; private set; }

		public void OnLocalizationChanged()
		{
			this.LocalizationVersion++;
		}
	}
}
