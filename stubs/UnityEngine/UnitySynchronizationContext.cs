// Stand-in for the engine's synchronization context: work posted while a frame runs (an await's continuation) runs on the main thread in a later frame.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	internal sealed class UnitySynchronizationContext : SynchronizationContext
	{
		internal static readonly UnitySynchronizationContext Instance = new UnitySynchronizationContext();

		private readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

		public override void Post(SendOrPostCallback callback, object state)
		{
			lock (this.queue)
			{
				this.queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
			}
		}

		public override void Send(SendOrPostCallback callback, object state)
		{
			// Always runs the callback at once on the calling thread; Unity's context, called off
			// the main thread, queues it and waits.
			callback(state);
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}

		internal void Execute()
		{
			int count;
			lock (this.queue)
			{
				count = this.queue.Count;
			}
			for (int index = 0; index < count; index++)
			{
				KeyValuePair<SendOrPostCallback, object> work;
				lock (this.queue)
				{
					work = this.queue.Dequeue();
				}
				try
				{
					work.Key(work.Value);
				}
				catch (System.Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}

		internal void Clear()
		{
			lock (this.queue)
			{
				this.queue.Clear();
			}
		}
	}
}
