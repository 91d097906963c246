// Stand-in for the framework's behaviour base.
using System;
using System.Collections;

namespace Cyrotor.Framework
{
	public class Behaviour : UnityEngine.MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual IEnumerator Start()
		{
			yield break;
		}

		protected virtual void OnDestroy()
		{
		}

		public IAsyncOperation DelayCall(Action action, float delay)
		{
			var operation = new DelayedCall();
			operation.Routine = this.StartCoroutine(this.DoDelayCall(action, delay, operation));
			return operation;
		}

		private IEnumerator DoDelayCall(Action action, float delay, DelayedCall operation)
		{
			var stopwatch = default(Stopwatch);
			stopwatch.Start();
			do
			{
				yield return null;
			}
			while (stopwatch.ElapsedSeconds < delay && operation.Status == AsyncStatus.Pending);

			if (operation.Status == AsyncStatus.Pending)
			{
				try
				{
					action?.Invoke();
					operation.Complete(AsyncStatus.Success);
				}
				catch (Exception exception)
				{
					operation.Complete(AsyncStatus.Exception);
					Diagnostics.LogException(exception);
				}
			}
		}

		private sealed class DelayedCall : IAsyncOperation
		{
			public UnityEngine.Coroutine Routine;

			public AsyncStatus Status { get; private set; } = AsyncStatus.Pending;

			public bool IsDone
			{
				get
				{
					return this.Status != AsyncStatus.Pending;
				}
			}

			public IEnumerator DoWaitForCompletion()
			{
				while (!this.IsDone)
				{
					yield return null;
				}
			}

			public void Cancel()
			{
				if (this.Status == AsyncStatus.Pending)
				{
					this.Status = AsyncStatus.Cancelled;
				}
			}

			public void Complete(AsyncStatus status)
			{
				this.Status = status;
			}
		}
	}
}
