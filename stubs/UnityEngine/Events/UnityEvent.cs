// Stand-in for the engine's UnityEvent and UnityAction.
using System;

namespace UnityEngine.Events
{
	/// <summary>
	/// Keeps runtime listeners in one multicast delegate and calls them in the order they were
	/// added. GetPersistentEventCount always gives 0, unlike Unity.
	/// </summary>
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		public abstract void RemoveAllListeners();

		public int GetPersistentEventCount()
		{
			return 0;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		private UnityAction listeners;

		public void AddListener(UnityAction call)
		{
			this.listeners += call;
		}

		public void RemoveListener(UnityAction call)
		{
			this.listeners -= call;
		}

		public override void RemoveAllListeners()
		{
			this.listeners = null;
		}

		public void Invoke()
		{
			this.listeners?.Invoke();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		private UnityAction<T0> listeners;

		public void AddListener(UnityAction<T0> call)
		{
			this.listeners += call;
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			this.listeners -= call;
		}

		public override void RemoveAllListeners()
		{
			this.listeners = null;
		}

		public void Invoke(T0 arg0)
		{
			this.listeners?.Invoke(arg0);
		}
	}
}
