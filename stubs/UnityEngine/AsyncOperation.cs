// Stand-in for the engine's AsyncOperation.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		private Action<AsyncOperation> completedHandlers;

		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Only 0 or 1 in this stub; Unity also reports values in between.
		/// </summary>
		public float progress => this.isDone ? 1f : 0f;
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (this.isDone)
				{
					value?.Invoke(this);
				}
				else
				{
					this.completedHandlers += value;
				}
			}
			remove
			{
				this.completedHandlers -= value;
			}
		}

		internal void Complete()
		{
			this.isDone = true;
			Action<AsyncOperation> handlers = this.completedHandlers;
			this.completedHandlers = null;
			handlers?.Invoke(this);
		}
	}
}
