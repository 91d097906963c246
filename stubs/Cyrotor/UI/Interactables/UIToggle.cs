// Stand-in for the maker's UI toggle: a click flips its state and calls its switch handlers.
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIToggle : UIControl, IUIToggle
	{
		private bool state;

		public event Action<IUIToggle, bool> Switch;

		public event Action<IUIToggle, bool> DoubleLeftClick;

		public bool State
		{
			get
			{
				return this.state;
			}

			set
			{
				this.state = value;
			}
		}

		public UITexture Icon { get; set; }

		public Color IconColor { get; set; } = Color.white;

		public void Toggle()
		{
			if (this.IsInteractive)
			{
				this.OnLeftClick();
			}
		}

		protected override void OnLeftClick()
		{
			this.state = !this.state;
			this.Switch?.Invoke(this, this.state);
		}

		protected override void OnDoubleLeftClick()
		{
			this.DoubleLeftClick?.Invoke(this, this.state);
		}
	}
}
