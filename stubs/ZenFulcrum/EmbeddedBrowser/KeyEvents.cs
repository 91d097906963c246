// Stand-in for the embedded browser's key event queue.
using System.Collections.Generic;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
	public class KeyEvents
	{
		private readonly List<Event> pending = new List<Event>();

		private readonly List<Event> events = new List<Event>();

		public List<Event> Events
		{
			get
			{
				return this.events;
			}
		}

		public void Feed(Event ev)
		{
			if (ev != null)
			{
				this.pending.Add(ev);
			}
		}

		public void InputUpdate()
		{
			this.events.Clear();
			this.events.AddRange(this.pending);
			this.pending.Clear();
		}
	}
}
