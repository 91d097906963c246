// Stand-in for the mod service SDK's request runner; replies arrive on a later frame, as web requests do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ModIO
{
	internal sealed class RequestDispatcher : MonoBehaviour
	{
		private static readonly Queue<Action> pendingReplies = new Queue<Action>();

		private static RequestDispatcher instance;

		public static void Post(Action reply)
		{
			if (reply == null)
			{
				return;
			}
			RequestDispatcher.pendingReplies.Enqueue(reply);
			if (RequestDispatcher.instance == null)
			{
				GameObject gameObject = new GameObject("ModIO.RequestDispatcher");
				gameObject.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
				RequestDispatcher.instance = gameObject.AddComponent<RequestDispatcher>();
			}
		}

		private void Update()
		{
			int count = RequestDispatcher.pendingReplies.Count;
			for (int index = 0; index < count; index++)
			{
				RequestDispatcher.pendingReplies.Dequeue()();
			}
		}
	}
}
