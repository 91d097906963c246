// Stand-in for the maker's UI control: its responder raises its input events to its handlers.
using System;
using Cyrotor.UI.Audio;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIControl : UIInteractable, IUIControl, IAudioControllerOwner
	{
		public static readonly UIEventBlockingMask EventBlockingMask = UIEventBlockingMask.All;

		private UIControlResponder responder;

		private AudioController audioController = new AudioController();

		public event Action<IUIControl, Vector2> Tick
		{
			add { this.Responder.Tick += value; }
			remove { this.Responder.Tick -= value; }
		}

		public event Action<IUIControl, Vector2> MouseEnter
		{
			add { this.Responder.MouseEnter += value; }
			remove { this.Responder.MouseEnter -= value; }
		}

		public event Action<IUIControl, Vector2> MouseLeave
		{
			add { this.Responder.MouseLeave += value; }
			remove { this.Responder.MouseLeave -= value; }
		}

		public event Action<IUIControl, Vector2> LeftMouseDown
		{
			add { this.Responder.LeftMouseDown += value; }
			remove { this.Responder.LeftMouseDown -= value; }
		}

		public event Action<IUIControl, Vector2> LeftMouseUp
		{
			add { this.Responder.LeftMouseUp += value; }
			remove { this.Responder.LeftMouseUp -= value; }
		}

		public event Action<IUIControl, Vector2> MiddleMouseDown
		{
			add { this.Responder.MiddleMouseDown += value; }
			remove { this.Responder.MiddleMouseDown -= value; }
		}

		public event Action<IUIControl, Vector2> MiddleMouseUp
		{
			add { this.Responder.MiddleMouseUp += value; }
			remove { this.Responder.MiddleMouseUp -= value; }
		}

		public event Action<IUIControl, Vector2> RightMouseDown
		{
			add { this.Responder.RightMouseDown += value; }
			remove { this.Responder.RightMouseDown -= value; }
		}

		public event Action<IUIControl, Vector2> RightMouseUp
		{
			add { this.Responder.RightMouseUp += value; }
			remove { this.Responder.RightMouseUp -= value; }
		}

		public event Action<IUIControl> FocusGain
		{
			add { this.Responder.FocusGain += value; }
			remove { this.Responder.FocusGain -= value; }
		}

		public event Action<IUIControl> FocusLoss
		{
			add { this.Responder.FocusLoss += value; }
			remove { this.Responder.FocusLoss -= value; }
		}

		public event Action<IUIControl, float> MouseScroll
		{
			add { this.Responder.MouseScroll += value; }
			remove { this.Responder.MouseScroll -= value; }
		}

		public event Action<IUIControl, Vector2> AxisUpdate2D
		{
			add { this.Responder.AxisUpdate2D += value; }
			remove { this.Responder.AxisUpdate2D -= value; }
		}

		public event Action<IUIControl, KeyCode> KeyDown
		{
			add { this.Responder.KeyDown += value; }
			remove { this.Responder.KeyDown -= value; }
		}

		public event Action<IUIControl, KeyCode> KeyUp
		{
			add { this.Responder.KeyUp += value; }
			remove { this.Responder.KeyUp -= value; }
		}

		public UIEventBlockingMask BlockedEvents { get; set; }

		public bool Focusable { get; set; } = true;

		public bool Focused
		{
			get
			{
				return this.Responder.Focused;
			}
		}

		public bool Hovered
		{
			get
			{
				return this.Responder.Hovered;
			}
		}

		public AudioController AudioController
		{
			get
			{
				return this.audioController;
			}
		}

		protected UIControlResponder Responder
		{
			get
			{
				if (this.responder == null)
				{
					this.responder = this.InstantiateResponder();
				}

				return this.responder;
			}
		}

		public void Focus(bool focus = true)
		{
			UIInteractivityManager.Instance.SetFocus(focus ? this.Responder : null);
		}

		public virtual void ResetState()
		{
			this.Responder.ResetState();
		}

		public void SetAudioProfile(AudioProfile audioProfile)
		{
			this.audioController.Profile = audioProfile;
		}

		public virtual bool TryTriggerAudioEvent(StaticString interactivityEvent)
		{
			return this.audioController.TryTriggerEvent(interactivityEvent);
		}

		void IUIControl.TryTriggerAudioEvent(StaticString interactivityEvent)
		{
			this.TryTriggerAudioEvent(interactivityEvent);
		}

		public override bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mouseScreenPosition)
		{
			return UIInteractivityManager.Instance.TryCatchEventByOneResponder(this.Responder, ref inputEvent, mouseScreenPosition);
		}

		void IAudioControllerOwner.InitializeAudioProfile(AudioProfile audioProfile)
		{
		}

		protected virtual UIControlResponder InstantiateResponder()
		{
			return new UIControlResponder(this);
		}

		protected override void Load()
		{
			base.Load();
			UIInteractivityManager.Instance.RegisterResponder(this.Responder);
		}

		protected override void Unload()
		{
			UIInteractivityManager.Instance.UnregisterResponder(this.Responder);
			base.Unload();
		}
	}
}
