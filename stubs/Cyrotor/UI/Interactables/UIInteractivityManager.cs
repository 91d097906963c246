// Stand-in for the maker's UI interactivity manager: the registered responders and the focus.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIInteractivityManager
	{
		public static int SortedRespondersRevisionIndex;

		private static UIInteractivityManager instance;

		private readonly List<UIControlResponder> responders = new List<UIControlResponder>();

		public static UIInteractivityManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UIInteractivityManager();
				}

				return instance;
			}
		}

		public static bool IsMouseCovered { get; set; }

		public UIControlResponder FocusedResponder { get; private set; }

		public bool HasCaughtLastMessage { get; private set; }

		public Vector2 MousePosition { get; set; }

		public IReadOnlyList<UIControlResponder> Responders
		{
			get
			{
				return this.responders;
			}
		}

		public Vector2 GetMousePosition()
		{
			return this.MousePosition;
		}

		public Vector2 GetMousePosition(UIView view)
		{
			return this.MousePosition;
		}

		public void RegisterResponder(UIControlResponder responder)
		{
			if (responder != null && !this.responders.Contains(responder))
			{
				responder.ResponderIndex = this.responders.Count;
				this.responders.Add(responder);
				SortedRespondersRevisionIndex++;
			}
		}

		public void UnregisterResponder(UIControlResponder responder)
		{
			if (responder != null && this.responders.Remove(responder))
			{
				responder.ResponderIndex = -1;
				for (int index = 0; index < this.responders.Count; index++)
				{
					this.responders[index].ResponderIndex = index;
				}

				if (this.FocusedResponder == responder)
				{
					this.SetFocus(null);
				}

				SortedRespondersRevisionIndex++;
			}
		}

		public void SetFocus(UIControlResponder responder)
		{
			if (this.FocusedResponder == responder)
			{
				return;
			}

			UIControlResponder previous = this.FocusedResponder;
			this.FocusedResponder = responder;
			previous?.SetFocus(false);
			responder?.SetFocus(true);
		}

		public bool TryCatchEventByOneResponder(UIControlResponder responder, ref InputEvent inputEvent)
		{
			return this.TryCatchEventByOneResponder(responder, ref inputEvent, this.MousePosition);
		}

		public bool TryCatchEventByOneResponder(UIControlResponder responder, ref InputEvent inputEvent, Vector2 mouseScreenPosition)
		{
			this.HasCaughtLastMessage = responder != null && responder.TryCatchEvent(ref inputEvent, mouseScreenPosition);
			if (this.HasCaughtLastMessage)
			{
				inputEvent.Catched = true;
			}

			return this.HasCaughtLastMessage;
		}
	}
}
