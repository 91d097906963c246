// Stand-in for the graphics layer's prioritized list of callbacks, each registered with an owner.
using System.Collections.Generic;

namespace Cyrotor.Graphics.Tools
{
	public class EventContainer<T>
	{
		public delegate void EventDelegate(T argument);

		private readonly List<(EventDelegate callback, float priority, object owner)> entries = new List<(EventDelegate, float, object)>();

		public int Count
		{
			get
			{
				return this.entries.Count;
			}
		}

		public void Register(EventDelegate callback, float priority, object owner)
		{
			if (callback == null)
			{
				return;
			}
			int index = 0;
			while (index < this.entries.Count && this.entries[index].priority <= priority)
			{
				index++;
			}
			this.entries.Insert(index, (callback, priority, owner));
		}

		public void Unregister(EventDelegate callback, object owner)
		{
			for (int index = this.entries.Count - 1; index >= 0; index--)
			{
				if (this.entries[index].callback == callback && object.Equals(this.entries[index].owner, owner))
				{
					this.entries.RemoveAt(index);
				}
			}
		}

		public void Invoke(T argument)
		{
			(EventDelegate callback, float priority, object owner)[] snapshot = this.entries.ToArray();
			for (int index = 0; index < snapshot.Length; index++)
			{
				snapshot[index].callback(argument);
			}
		}
	}
}
