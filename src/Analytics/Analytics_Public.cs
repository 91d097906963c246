using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// The public analytics end point. While its session runs, the events' messages are queued
	/// here (the most recent <see cref="MaximumQueuedMessages"/>); no service is reachable from this
	/// build, so nothing is sent on.
	/// </summary>
	public static class Analytics_Public
	{
		/// <summary>
		/// How many messages the queue keeps; older ones are dropped.
		/// </summary>
		public const int MaximumQueuedMessages = 256;

		private static readonly Queue<AnalyticsMessage> messages = new Queue<AnalyticsMessage>();

		private static readonly PrismContentBuilder prismDataBuilder = new PrismContentBuilder(4096);

		/// <summary>
		/// True between <see cref="StartAnalyticsSession"/> and <see cref="StopAnalyticsSession"/>.
		/// </summary>
		public static bool IsSessionStarted { get; private set; }

		/// <summary>
		/// Identifies the running analytics session; empty when none runs.
		/// </summary>
		public static string AnalyticsSessionId { get; private set; } = string.Empty;

		/// <summary>
		/// Identifies the game session that <see cref="StartNewGameSession"/> started last; empty
		/// when none was started.
		/// </summary>
		public static string GameSessionId { get; private set; } = string.Empty;

		/// <summary>
		/// The queued messages, oldest first.
		/// </summary>
		public static IEnumerable<AnalyticsMessage> Messages
		{
			get
			{
				return Analytics_Public.messages;
			}
		}

		public static void StartAnalyticsSession()
		{
			Analytics_Public.IsSessionStarted = true;
			Analytics_Public.AnalyticsSessionId = Guid.NewGuid().ToString();
		}

		public static void StopAnalyticsSession()
		{
			Analytics_Public.IsSessionStarted = false;
			Analytics_Public.AnalyticsSessionId = string.Empty;
			Analytics_Public.GameSessionId = string.Empty;
		}

		/// <summary>
		/// Starts a new game session, whose identifier the game's messages then carry.
		/// </summary>
		public static void StartNewGameSession()
		{
			Analytics_Public.GameSessionId = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Ends the current game session.
		/// </summary>
		public static void EndGameSession()
		{
			Analytics_Public.GameSessionId = string.Empty;
		}

		/// <summary>
		/// The shared content builder, emptied; fill it and post it before allocating it again.
		/// </summary>
		public static PrismContentBuilder AllocatePrismDataBuilder()
		{
			Analytics_Public.prismDataBuilder.Clear();
			return Analytics_Public.prismDataBuilder;
		}

		/// <summary>
		/// Queues a message; ignored while no session runs.
		/// </summary>
		public static void PostMessage(string eventName, PublicAnalyticEventId eventId, EventScope scope, int revision, PrismContentBuilder content)
		{
			if (!Analytics_Public.IsSessionStarted)
			{
				return;
			}

			if (Analytics_Public.messages.Count >= Analytics_Public.MaximumQueuedMessages)
			{
				Analytics_Public.messages.Dequeue();
			}

			Analytics_Public.messages.Enqueue(new AnalyticsMessage
			{
				EventName = eventName,
				EventId = eventId,
				Scope = scope,
				Revision = revision,
				Content = content != null ? content.BuildJson() : string.Empty
			});
		}
	}
}
