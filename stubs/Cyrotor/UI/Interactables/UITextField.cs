// Stand-in for the maker's UI text field: holds its text and raises its text events.
using System;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UITextField : UIControl, IUITextField
	{
		private string text = string.Empty;

		[SerializeField]
		private UILabel label;

		public event Action<IUITextField, string> TextChange;

		public event Action<IUITextField, string> TextValidation;

		public event Action<IUITextField, string> TextCancellation;

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public UILabel Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
			}
		}

		public char PasswordChar { get; set; }

		public int MaximumChars { get; set; } = int.MaxValue;

		public string WhiteList { get; set; }

		public string BlackList { get; set; }

		public void ReplaceText(string text)
		{
			this.text = this.Filter(text ?? string.Empty);
			if (this.Label != null)
			{
				this.Label.Text = this.text;
			}
		}

		public void MoveCaretToTextEnd(bool select)
		{
		}

		public void Type(string typed)
		{
			this.ReplaceText(this.text + typed);
			this.TextChange?.Invoke(this, this.text);
		}

		public void Validate()
		{
			this.TextValidation?.Invoke(this, this.text);
		}

		public void Cancel()
		{
			this.TextCancellation?.Invoke(this, this.text);
		}

		public override bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mouseScreenPosition)
		{
			if (inputEvent.Type == InputEvent.EventType.KeyUp && this.Focused)
			{
				if (inputEvent.Key == KeyCode.Return || inputEvent.Key == KeyCode.KeypadEnter)
				{
					this.Validate();
				}
				else if (inputEvent.Key == KeyCode.Escape)
				{
					this.Cancel();
				}
			}

			return base.TryCatchEvent(ref inputEvent, mouseScreenPosition);
		}

		private string Filter(string value)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (char character in value)
			{
				if (this.BlackList != null && this.BlackList.IndexOf(character) >= 0)
				{
					continue;
				}

				if (!string.IsNullOrEmpty(this.WhiteList) && this.WhiteList.IndexOf(character) < 0)
				{
					continue;
				}

				if (builder.Length >= this.MaximumChars)
				{
					break;
				}

				builder.Append(character);
			}

			return builder.ToString();
		}
	}
}
