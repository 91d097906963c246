// Stand-in for the maker's UI button: a click calls its handlers.
using System;

namespace Cyrotor.UI.Interactables
{
	public class UIButton : UIControl, IUIButton
	{
		public event Action<IUIButton> LeftClick;

		public event Action<IUIButton> RightClick;

		public event Action<IUIButton> MiddleClick;

		public void Click()
		{
			if (this.IsInteractive)
			{
				this.OnLeftClick();
			}
		}

		protected override void OnLeftClick()
		{
			this.LeftClick?.Invoke(this);
		}

		protected override void OnRightClick()
		{
			this.RightClick?.Invoke(this);
		}

		protected override void OnMiddleClick()
		{
			this.MiddleClick?.Invoke(this);
		}
	}
}
