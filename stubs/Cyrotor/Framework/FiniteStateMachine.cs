// Stand-in for the framework's finite state machine: posted changes are entered on the next update.
using System;
using System.Collections.Generic;

namespace Cyrotor.Framework
{
	public class FiniteStateMachine
	{
		private readonly Dictionary<Type, FiniteState> states = new Dictionary<Type, FiniteState>();

		private readonly Queue<KeyValuePair<Type, object[]>> postedChanges = new Queue<KeyValuePair<Type, object[]>>();

		public event EventHandler<FiniteStateChangeEventArgs> StateChange;

		public FiniteState CurrentState { get; private set; }

		public Type InitialStateType { get; private set; }

		public bool IsStateChangePending
		{
			get
			{
				return this.postedChanges.Count > 0;
			}
		}

		public IEnumerable<FiniteState> States
		{
			get
			{
				return this.states.Values;
			}
		}

		public void RegisterState(FiniteState state)
		{
			if (state == null)
			{
				throw new ArgumentNullException(nameof(state));
			}
			state.FiniteStateMachine = this;
			this.states[state.GetType()] = state;
		}

		public void RegisterState<T>() where T : FiniteState
		{
			this.RegisterState((FiniteState)Activator.CreateInstance(typeof(T), true));
		}

		public void RegisterInitialState(FiniteState state)
		{
			this.RegisterState(state);
			this.InitialStateType = state.GetType();
		}

		public void RegisterInitialState<T>() where T : FiniteState
		{
			this.RegisterState<T>();
			this.InitialStateType = typeof(T);
		}

		public T GetState<T>() where T : FiniteState
		{
			this.states.TryGetValue(typeof(T), out FiniteState state);
			return state as T;
		}

		public void PostStateChange(Type type, params object[] parameters)
		{
			this.postedChanges.Enqueue(new KeyValuePair<Type, object[]>(type, parameters ?? new object[0]));
		}

		public void PostStateChange<T>(params object[] parameters) where T : FiniteState
		{
			this.PostStateChange(typeof(T), parameters);
		}

		public void Update()
		{
			while (this.postedChanges.Count > 0)
			{
				KeyValuePair<Type, object[]> change = this.postedChanges.Dequeue();
				this.ChangeState(change.Key, change.Value);
			}
			this.CurrentState?.Run();
		}

		public void Abort()
		{
			this.postedChanges.Clear();
			FiniteState state = this.CurrentState;
			if (state != null)
			{
				this.CurrentState = null;
				state.End(true);
				this.OnStateChange(new FiniteStateChangeEventArgs(state, FiniteStateChangeAction.Abort, null));
			}
		}

		private void ChangeState(Type type, object[] parameters)
		{
			FiniteState next = null;
			if (type != null && !this.states.TryGetValue(type, out next))
			{
				foreach (FiniteState candidate in this.states.Values)
				{
					if (type.IsAssignableFrom(candidate.GetType()))
					{
						next = candidate;
						break;
					}
				}
				if (next == null)
				{
					Diagnostics.LogError("The state '{0}' is not registered.", type.FullName);
					return;
				}
			}

			FiniteState previous = this.CurrentState;
			if (previous != null)
			{
				previous.End(false);
				this.OnStateChange(new FiniteStateChangeEventArgs(previous, FiniteStateChangeAction.End, null));
			}

			this.CurrentState = next;
			if (next != null)
			{
				next.Begin(parameters);
				this.OnStateChange(new FiniteStateChangeEventArgs(next, FiniteStateChangeAction.Begin, parameters));
			}
		}

		private void OnStateChange(FiniteStateChangeEventArgs e)
		{
			this.StateChange?.Invoke(this, e);
		}
	}

	public enum FiniteStateChangeAction
	{
		Begin,
		End,
		Abort
	}

	public class FiniteStateChangeEventArgs : EventArgs
	{
		public FiniteStateChangeEventArgs(FiniteState state, FiniteStateChangeAction action, object[] parameters)
		{
			this.State = state;
			this.Action = action;
			this.Parameters = parameters;
		}

		public FiniteState State { get; }

		public FiniteStateChangeAction Action { get; }

		public object[] Parameters { get; }
	}
}
