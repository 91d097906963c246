// Stand-in for the maker's UI control: raises its input events to its handlers.
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIControl : UIInteractable, IUIControl
	{
		public static readonly UIEventBlockingMask EventBlockingMask = UIEventBlockingMask.All;

		private bool leftPressed;

		private bool rightPressed;

		private bool middlePressed;

		public event Action<IUIControl, Vector2> MouseEnter;

		public event Action<IUIControl, Vector2> MouseLeave;

		public event Action<IUIControl, Vector2> LeftMouseDown;

		public event Action<IUIControl, Vector2> LeftMouseUp;

		public event Action<IUIControl, Vector2> RightMouseDown;

		public event Action<IUIControl, Vector2> RightMouseUp;

		public event Action<IUIControl, Vector2> Tick;

		public event Action<IUIControl, float> MouseScroll;

		public event Action<IUIControl, Vector2> AxisUpdate2D;

		public event Action<IUIControl> FocusGain;

		public event Action<IUIControl> FocusLoss;

		public event Action<IUIControl, KeyCode> KeyDown;

		public event Action<IUIControl, KeyCode> KeyUp;

		public bool Hovered { get; private set; }

		public bool Focused { get; private set; }

		public bool Focusable { get; set; } = true;

		public UIEventBlockingMask BlockedEvents { get; set; }

		public Audio.AudioController AudioController { get; } = new Audio.AudioController();

		public void Focus(bool focus = true)
		{
			if (focus && !this.Focused && this.Focusable)
			{
				this.Focused = true;
				this.FocusGain?.Invoke(this);
			}
			else if (!focus && this.Focused)
			{
				this.Focused = false;
				this.FocusLoss?.Invoke(this);
			}
		}

		public virtual void ResetState()
		{
			this.leftPressed = false;
			this.rightPressed = false;
			this.middlePressed = false;
			this.Hovered = false;
		}

		public bool Contains(Vector2 globalPosition)
		{
			return this.UITransform != null && this.UITransform.Contains(globalPosition);
		}

		public void SetAudioProfile(Audio.AudioProfile profile)
		{
			this.AudioController.Profile = profile;
		}

		public bool TryTriggerAudioEvent(StaticString eventIdentifier)
		{
			return false;
		}

		public void OnMouseEnter(Vector2 position)
		{
			this.Hovered = true;
			this.MouseEnter?.Invoke(this, position);
		}

		public void OnMouseLeave(Vector2 position)
		{
			this.Hovered = false;
			this.MouseLeave?.Invoke(this, position);
		}

		protected override bool CatchEvent(ref InputEvent inputEvent, Vector2 screenPosition)
		{
			switch (inputEvent.Type)
			{
				case InputEvent.EventType.MouseDown:
					if (inputEvent.Button == MouseButton.Left)
					{
						this.leftPressed = true;
						this.LeftMouseDown?.Invoke(this, screenPosition);
					}
					else if (inputEvent.Button == MouseButton.Right)
					{
						this.rightPressed = true;
						this.RightMouseDown?.Invoke(this, screenPosition);
					}
					else if (inputEvent.Button == MouseButton.Middle)
					{
						this.middlePressed = true;
					}

					return true;
				case InputEvent.EventType.MouseUp:
					if (inputEvent.Button == MouseButton.Left)
					{
						this.LeftMouseUp?.Invoke(this, screenPosition);
						if (this.leftPressed)
						{
							this.leftPressed = false;
							this.OnLeftClick();
						}
					}
					else if (inputEvent.Button == MouseButton.Right)
					{
						this.RightMouseUp?.Invoke(this, screenPosition);
						if (this.rightPressed)
						{
							this.rightPressed = false;
							this.OnRightClick();
						}
					}
					else if (inputEvent.Button == MouseButton.Middle && this.middlePressed)
					{
						this.middlePressed = false;
						this.OnMiddleClick();
					}

					return true;
				case InputEvent.EventType.MouseDoubleClick:
					this.OnDoubleLeftClick();
					return true;
				case InputEvent.EventType.MouseScroll:
					this.MouseScroll?.Invoke(this, inputEvent.CustomData);
					return true;
				case InputEvent.EventType.KeyDown:
					this.KeyDown?.Invoke(this, inputEvent.Key);
					return this.Focused;
				case InputEvent.EventType.KeyUp:
					this.KeyUp?.Invoke(this, inputEvent.Key);
					return this.Focused;
			}

			return false;
		}

		protected virtual void OnLeftClick()
		{
		}

		protected virtual void OnRightClick()
		{
		}

		protected virtual void OnMiddleClick()
		{
		}

		protected virtual void OnDoubleLeftClick()
		{
		}

		protected void RaiseTick(Vector2 position)
		{
			this.Tick?.Invoke(this, position);
		}

		protected void RaiseAxisUpdate2D(Vector2 axis)
		{
			this.AxisUpdate2D?.Invoke(this, axis);
		}
	}
}
