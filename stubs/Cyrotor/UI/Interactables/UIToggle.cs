// Stand-in for the maker's UI toggle: a click flips its state and calls its switch handlers.
using Cyrotor.Framework.Input;
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIToggle : UIControl, IUIToggle
	{
		[SerializeField]
		private bool state;

		public event Action<IUIToggle, bool> Switch
		{
			add { this.ToggleResponder.Switch += value; }
			remove { this.ToggleResponder.Switch -= value; }
		}

		public event Action<IUIToggle, bool> DoubleLeftClick
		{
			add { this.ToggleResponder.DoubleLeftClick += value; }
			remove { this.ToggleResponder.DoubleLeftClick -= value; }
		}

		public bool State
		{
			get
			{
				return this.state;
			}

			set
			{
				this.state = value;
				this.ToggleResponder.UpdateReactivity(false);
			}
		}

		public bool ClickDoesntSwitchOff { get; set; }

		public UITexture Icon { get; set; }

		public Color IconColor { get; set; } = Color.white;

		private UIToggleResponder ToggleResponder
		{
			get
			{
				return (UIToggleResponder)this.Responder;
			}
		}

		public void Click()
		{
			InputEvent mouseDown = new InputEvent(InputEvent.EventType.MouseDown, MouseButton.Left, 0);
			this.TryCatchEvent(ref mouseDown);
			InputEvent mouseUp = new InputEvent(InputEvent.EventType.MouseUp, MouseButton.Left, 0);
			this.TryCatchEvent(ref mouseUp);
		}

		protected override UIControlResponder InstantiateResponder()
		{
			return new UIToggleResponder(this);
		}
	}
}
