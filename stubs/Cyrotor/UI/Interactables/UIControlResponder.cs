// Stand-in for the maker's UI control responder: turns input events into the control's events.
using Cyrotor.Framework.Input;
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIControlResponder : IUIResponder
	{
		private bool leftPressed;

		private bool middlePressed;

		private bool rightPressed;

		public UIControlResponder(IUIControl owner)
		{
			this.Owner = owner;
		}

		public event Action<IUIControl, Vector2> Tick;

		public event Action<IUIControl, Vector2> MouseEnter;

		public event Action<IUIControl, Vector2> MouseLeave;

		public event Action<IUIControl, Vector2> LeftMouseDown;

		public event Action<IUIControl, Vector2> LeftMouseUp;

		public event Action<IUIControl, Vector2> MiddleMouseDown;

		public event Action<IUIControl, Vector2> MiddleMouseUp;

		public event Action<IUIControl, Vector2> RightMouseDown;

		public event Action<IUIControl, Vector2> RightMouseUp;

		public event Action<IUIControl> FocusGain;

		public event Action<IUIControl> FocusLoss;

		public event Action<IUIControl, float> MouseScroll;

		public event Action<IUIControl, Vector2> AxisUpdate2D;

		public event Action<IUIControl, KeyCode> KeyDown;

		public event Action<IUIControl, KeyCode> KeyUp;

		public IUIControl Owner { get; }

		public int ResponderIndex { get; internal set; } = -1;

		public bool Focused { get; private set; }

		public bool Hovered { get; private set; }

		public int ReactivityVersion { get; private set; }

		public virtual void ResetState()
		{
			this.leftPressed = false;
			this.middlePressed = false;
			this.rightPressed = false;
			this.Hovered = false;
		}

		public void UpdateReactivity(bool instant)
		{
			this.ReactivityVersion++;
		}

		public void SetFocus(bool focused)
		{
			if (focused == this.Focused)
			{
				return;
			}

			if (focused && !this.Owner.Focusable)
			{
				return;
			}

			this.Focused = focused;
			if (focused)
			{
				this.FocusGain?.Invoke(this.Owner);
			}
			else
			{
				this.FocusLoss?.Invoke(this.Owner);
			}
		}

		public void SetHovered(bool hovered, Vector2 mousePosition)
		{
			if (hovered == this.Hovered)
			{
				return;
			}

			this.Hovered = hovered;
			if (hovered)
			{
				this.MouseEnter?.Invoke(this.Owner, mousePosition);
			}
			else
			{
				this.MouseLeave?.Invoke(this.Owner, mousePosition);
			}
		}

		public void RaiseTick(Vector2 mousePosition)
		{
			this.Tick?.Invoke(this.Owner, mousePosition);
		}

		public void RaiseAxisUpdate2D(Vector2 axis)
		{
			this.AxisUpdate2D?.Invoke(this.Owner, axis);
		}

		public bool TryCatchEvent(ref InputEvent inputEvent)
		{
			return this.TryCatchEvent(ref inputEvent, UIInteractivityManager.Instance.GetMousePosition());
		}

		public virtual bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mousePosition)
		{
			if (this.Owner == null || !this.Owner.IsInteractive)
			{
				return false;
			}

			switch (inputEvent.Type)
			{
				case InputEvent.EventType.MouseDown:
					if (inputEvent.Button == MouseButton.Left)
					{
						this.leftPressed = true;
						this.LeftMouseDown?.Invoke(this.Owner, mousePosition);
					}
					else if (inputEvent.Button == MouseButton.Middle)
					{
						this.middlePressed = true;
						this.MiddleMouseDown?.Invoke(this.Owner, mousePosition);
					}
					else if (inputEvent.Button == MouseButton.Right)
					{
						this.rightPressed = true;
						this.RightMouseDown?.Invoke(this.Owner, mousePosition);
					}

					return true;
				case InputEvent.EventType.MouseUp:
					if (inputEvent.Button == MouseButton.Left)
					{
						this.LeftMouseUp?.Invoke(this.Owner, mousePosition);
						if (this.leftPressed)
						{
							this.leftPressed = false;
							this.OnClick(MouseButton.Left);
						}
					}
					else if (inputEvent.Button == MouseButton.Middle)
					{
						this.MiddleMouseUp?.Invoke(this.Owner, mousePosition);
						if (this.middlePressed)
						{
							this.middlePressed = false;
							this.OnClick(MouseButton.Middle);
						}
					}
					else if (inputEvent.Button == MouseButton.Right)
					{
						this.RightMouseUp?.Invoke(this.Owner, mousePosition);
						if (this.rightPressed)
						{
							this.rightPressed = false;
							this.OnClick(MouseButton.Right);
						}
					}

					return true;
				case InputEvent.EventType.MouseDoubleClick:
					this.OnDoubleClick(inputEvent.Button);
					return true;
				case InputEvent.EventType.MouseScroll:
					this.MouseScroll?.Invoke(this.Owner, inputEvent.CustomData);
					return true;
				case InputEvent.EventType.KeyDown:
					this.KeyDown?.Invoke(this.Owner, (KeyCode)inputEvent.Key);
					return this.Focused;
				case InputEvent.EventType.KeyUp:
					this.KeyUp?.Invoke(this.Owner, (KeyCode)inputEvent.Key);
					return this.Focused;
			}

			return false;
		}

		protected virtual void OnClick(MouseButton button)
		{
		}

		protected virtual void OnDoubleClick(MouseButton button)
		{
		}
	}
}
