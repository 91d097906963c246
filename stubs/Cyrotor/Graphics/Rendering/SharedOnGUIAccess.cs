// Stand-in for the graphics layer's shared immediate-mode GUI callback list; callbacks are held and raised only when a caller asks.
using Cyrotor.Graphics.Tools;
using UnityEngine;

namespace Cyrotor.Graphics.Rendering
{
	public class SharedOnGUIAccess : MonoBehaviour
	{
		private readonly EventContainer<Event> onGUIEvents = new EventContainer<Event>();

		public void RegisterOnGUIEvent(EventContainer<Event>.EventDelegate callback, float priority, Object owner)
		{
			this.onGUIEvents.Register(callback, priority, owner);
		}

		public void UnregisterOnGUIEvent(EventContainer<Event>.EventDelegate callback, Object owner)
		{
			this.onGUIEvents.Unregister(callback, owner);
		}

		public void RaiseOnGUI(Event unityEvent)
		{
			this.onGUIEvents.Invoke(unityEvent);
		}
	}
}
