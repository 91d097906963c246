// Stand-in for the maker's UI button responder: a click calls the button's handlers.
using Cyrotor.Framework.Input;
using System;

namespace Cyrotor.UI.Interactables
{
	public class UIButtonResponder : UIControlResponder
	{
		public UIButtonResponder(IUIButton owner)
			: base(owner)
		{
		}

		public event Action<IUIButton> LeftClick;

		public event Action<IUIButton> MiddleClick;

		public event Action<IUIButton> RightClick;

		public event Action<IUIButton> DoubleLeftClick;

		public event Action<IUIButton> DoubleMiddleClick;

		public event Action<IUIButton> DoubleRightClick;

		public IUIButton Button
		{
			get
			{
				return (IUIButton)this.Owner;
			}
		}

		protected override void OnClick(MouseButton button)
		{
			switch (button)
			{
				case MouseButton.Left:
					this.Button.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
					this.LeftClick?.Invoke(this.Button);
					break;
				case MouseButton.Middle:
					this.MiddleClick?.Invoke(this.Button);
					break;
				case MouseButton.Right:
					this.RightClick?.Invoke(this.Button);
					break;
			}
		}

		protected override void OnDoubleClick(MouseButton button)
		{
			switch (button)
			{
				case MouseButton.Left:
					this.DoubleLeftClick?.Invoke(this.Button);
					break;
				case MouseButton.Middle:
					this.DoubleMiddleClick?.Invoke(this.Button);
					break;
				case MouseButton.Right:
					this.DoubleRightClick?.Invoke(this.Button);
					break;
			}
		}
	}
}
