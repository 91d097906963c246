// Stand-in for the maker's UI button: a click calls its handlers.
using Cyrotor.Framework.Input;
using System;

namespace Cyrotor.UI.Interactables
{
	public class UIButton : UIControl, IUIButton
	{
		public event Action<IUIButton> LeftClick
		{
			add { this.ButtonResponder.LeftClick += value; }
			remove { this.ButtonResponder.LeftClick -= value; }
		}

		public event Action<IUIButton> MiddleClick
		{
			add { this.ButtonResponder.MiddleClick += value; }
			remove { this.ButtonResponder.MiddleClick -= value; }
		}

		public event Action<IUIButton> RightClick
		{
			add { this.ButtonResponder.RightClick += value; }
			remove { this.ButtonResponder.RightClick -= value; }
		}

		public event Action<IUIButton> DoubleLeftClick
		{
			add { this.ButtonResponder.DoubleLeftClick += value; }
			remove { this.ButtonResponder.DoubleLeftClick -= value; }
		}

		public event Action<IUIButton> DoubleMiddleClick
		{
			add { this.ButtonResponder.DoubleMiddleClick += value; }
			remove { this.ButtonResponder.DoubleMiddleClick -= value; }
		}

		public event Action<IUIButton> DoubleRightClick
		{
			add { this.ButtonResponder.DoubleRightClick += value; }
			remove { this.ButtonResponder.DoubleRightClick -= value; }
		}

		private UIButtonResponder ButtonResponder
		{
			get
			{
				return (UIButtonResponder)this.Responder;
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
			return new UIButtonResponder(this);
		}
	}
}
