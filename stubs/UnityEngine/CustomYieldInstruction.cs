// Stand-in for the engine's CustomYieldInstruction, WaitUntil, WaitWhile and WaitForSecondsRealtime.
using System;
using System.Collections;

namespace UnityEngine
{
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current => null;

		public bool MoveNext()
		{
			return this.keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting => !this.predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting => this.predicate();
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float waitUntilTime = -1f;

		public WaitForSecondsRealtime(float time)
		{
			this.waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (this.waitUntilTime < 0f)
				{
					this.waitUntilTime = Time.realtimeSinceStartup + this.waitTime;
				}
				bool waiting = Time.realtimeSinceStartup < this.waitUntilTime;
				if (!waiting)
				{
					this.waitUntilTime = -1f;
				}
				return waiting;
			}
		}

		public override void Reset()
		{
			this.waitUntilTime = -1f;
		}
	}
}
