// Stand-in for the framework's allocation-free stopwatch.
using System;

namespace Cyrotor
{
	public struct Stopwatch
	{
		private long startTimestamp;

		private long elapsedTicks;

		private bool isRunning;

		public bool IsRunning
		{
			get
			{
				return this.isRunning;
			}
		}

		public bool IsStopped
		{
			get
			{
				return !this.isRunning;
			}
		}

		public TimeSpan Elapsed
		{
			get
			{
				return TimeSpan.FromSeconds(this.ElapsedSeconds);
			}
		}

		public double ElapsedMilliseconds
		{
			get
			{
				return this.ElapsedSeconds * 1000.0;
			}
		}

		public double ElapsedSeconds
		{
			get
			{
				long ticks = this.elapsedTicks;
				if (this.isRunning)
				{
					ticks += System.Diagnostics.Stopwatch.GetTimestamp() - this.startTimestamp;
				}
				return (double)ticks / System.Diagnostics.Stopwatch.Frequency;
			}
		}

		public void Start()
		{
			if (!this.isRunning)
			{
				this.startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				this.isRunning = true;
			}
		}

		public void Stop()
		{
			if (this.isRunning)
			{
				this.elapsedTicks += System.Diagnostics.Stopwatch.GetTimestamp() - this.startTimestamp;
				this.isRunning = false;
			}
		}

		public void Reset()
		{
			this.elapsedTicks = 0;
			this.isRunning = false;
		}

		public void Restart()
		{
			this.Reset();
			this.Start();
		}

		public void Refresh()
		{
		}
	}
}
