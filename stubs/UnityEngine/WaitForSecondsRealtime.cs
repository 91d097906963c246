// Stand-in for the engine's WaitForSecondsRealtime.
using System;
using System.Collections;

namespace UnityEngine
{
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
