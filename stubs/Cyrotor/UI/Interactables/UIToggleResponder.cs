// Stand-in for the maker's UI toggle responder: a click flips the toggle and calls its switch handlers.
using Cyrotor.Framework.Input;
using System;

namespace Cyrotor.UI.Interactables
{
	public class UIToggleResponder : UIControlResponder
	{
		public UIToggleResponder(IUIToggle owner)
			: base(owner)
		{
		}

		public event Action<IUIToggle, bool> Switch;

		public event Action<IUIToggle, bool> DoubleLeftClick;

		public IUIToggle Toggle
		{
			get
			{
				return (IUIToggle)this.Owner;
			}
		}

		protected override void OnClick(MouseButton button)
		{
			if (button != MouseButton.Left)
			{
				return;
			}

			IUIToggle toggle = this.Toggle;
			if (toggle.State && toggle.ClickDoesntSwitchOff)
			{
				return;
			}

			bool newState = !toggle.State;
			toggle.State = newState;
			toggle.TryTriggerAudioEvent(newState ? InteractivityEventIdentifiers.SwitchOn : InteractivityEventIdentifiers.SwitchOff);
			this.Switch?.Invoke(toggle, newState);
		}

		protected override void OnDoubleClick(MouseButton button)
		{
			if (button == MouseButton.Left)
			{
				this.DoubleLeftClick?.Invoke(this.Toggle, this.Toggle.State);
			}
		}
	}
}
