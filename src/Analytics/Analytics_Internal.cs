using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// The internal analytics end point. While its session runs, the events' messages are queued
	/// here (the most recent <see cref="MaximumQueuedMessages"/>); no service is reachable from this
	/// build, so nothing is sent on.
	/// </summary>
	public static class Analytics_Internal
	{
		/// <summary>
		/// How many messages the queue keeps; older ones are dropped.
		/// </summary>
		public const int MaximumQueuedMessages = 256;

		private static readonly Queue<AnalyticsMessage> messages = new Queue<AnalyticsMessage>();

		public static bool IsSessionStarted { get; private set; }

		/// <summary>
		/// The queued messages, oldest first.
		/// </summary>
		public static IEnumerable<AnalyticsMessage> Messages
		{
			get
			{
				return Analytics_Internal.messages;
			}
		}

		public static void StartAnalyticsSession()
		{
			Analytics_Internal.IsSessionStarted = true;
		}

		public static void StopAnalyticsSession()
		{
			Analytics_Internal.IsSessionStarted = false;
		}

		/// <summary>
		/// Queues the first count name/value pairs of data under the event's name; ignored while no
		/// session runs.
		/// </summary>
		public static void PostMessage(string eventName, KeyValuePair<string, string>[] data, int count)
		{
			if (!Analytics_Internal.IsSessionStarted)
			{
				return;
			}

			JObject content = new JObject();
			for (int index = 0; data != null && index < count && index < data.Length; index++)
			{
				if (data[index].Key != null)
				{
					content[data[index].Key] = data[index].Value;
				}
			}

			if (Analytics_Internal.messages.Count >= Analytics_Internal.MaximumQueuedMessages)
			{
				Analytics_Internal.messages.Dequeue();
			}

			Analytics_Internal.messages.Enqueue(new AnalyticsMessage
			{
				EventName = eventName,
				Content = content.ToString(Newtonsoft.Json.Formatting.None)
			});
		}
	}
}
