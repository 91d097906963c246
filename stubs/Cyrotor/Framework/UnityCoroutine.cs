// Stand-in for the framework's engine-driven coroutine with an exception handler.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Framework
{
	public class UnityCoroutine : Cyrotor.Coroutine
	{
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

		private readonly EventHandler<CoroutineExceptionEventArgs> exceptionHandler;

		private UnityCoroutine(MonoBehaviour owner, IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
		{
			this.Owner = owner;
			this.exceptionHandler = exceptionHandler;
			if (enumerator != null)
			{
				this.stack.Push(enumerator);
			}
		}

		public MonoBehaviour Owner { get; }

		public UnityEngine.Coroutine Coroutine { get; private set; }

		private bool isFinished;

		public override bool IsFinished
		{
			get
			{
				return this.isFinished;
			}
		}

		public bool IsRunning
		{
			get
			{
				return !this.IsFinished;
			}
		}

		public new Exception Exception { get; private set; }

		public static UnityCoroutine StartCoroutine(MonoBehaviour owner, IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			var coroutine = new UnityCoroutine(owner, enumerator, exceptionHandler);
			coroutine.Coroutine = owner.StartCoroutine(coroutine.DoRun());
			return coroutine;
		}

		public static UnityCoroutine StartCoroutine(MonoBehaviour owner, Func<IEnumerator> function, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return UnityCoroutine.StartCoroutine(owner, UnityCoroutine.Defer(() => function()), exceptionHandler);
		}

		public static UnityCoroutine StartCoroutine<T>(MonoBehaviour owner, Func<T, IEnumerator> function, T parameter, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return UnityCoroutine.StartCoroutine(owner, UnityCoroutine.Defer(() => function(parameter)), exceptionHandler);
		}

		public static UnityCoroutine StartCoroutine<T1, T2>(MonoBehaviour owner, Func<T1, T2, IEnumerator> function, T1 parameter1, T2 parameter2, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return UnityCoroutine.StartCoroutine(owner, UnityCoroutine.Defer(() => function(parameter1, parameter2)), exceptionHandler);
		}

		public static UnityCoroutine StartCoroutine<T1, T2, T3>(MonoBehaviour owner, Func<T1, T2, T3, IEnumerator> function, T1 parameter1, T2 parameter2, T3 parameter3, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return UnityCoroutine.StartCoroutine(owner, UnityCoroutine.Defer(() => function(parameter1, parameter2, parameter3)), exceptionHandler);
		}

		public override void Run()
		{
		}

		public void Stop()
		{
			if (!this.IsFinished)
			{
				this.isFinished = true;
				this.stack.Clear();
				if (this.Owner != null && this.Coroutine != null)
				{
					this.Owner.StopCoroutine(this.Coroutine);
				}
			}
		}

		public IEnumerator DoWaitForCompletion()
		{
			while (!this.IsFinished)
			{
				yield return null;
			}
		}

		private static IEnumerator Defer(Func<IEnumerator> function)
		{
			IEnumerator inner = function();
			if (inner != null)
			{
				yield return inner;
			}
		}

		private IEnumerator DoRun()
		{
			while (this.stack.Count > 0 && !this.IsFinished)
			{
				IEnumerator top = this.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception exception)
				{
					this.stack.Clear();
					this.Exception = exception;
					this.isFinished = true;
					if (this.exceptionHandler != null)
					{
						this.exceptionHandler(this, new CoroutineExceptionEventArgs(exception));
					}
					else
					{
						Diagnostics.LogException(exception);
					}
					yield break;
				}

				if (!moved)
				{
					this.stack.Pop();
					continue;
				}

				if (top.Current is IEnumerator nested)
				{
					this.stack.Push(nested);
					continue;
				}

				if (top.Current is Cyrotor.Coroutine frameworkCoroutine)
				{
					while (!frameworkCoroutine.IsFinished)
					{
						frameworkCoroutine.Run();
						if (!frameworkCoroutine.IsFinished)
						{
							yield return null;
						}
					}
					continue;
				}

				if (top.Current is UnityCoroutine other)
				{
					while (!other.IsFinished)
					{
						yield return null;
					}
					continue;
				}

				yield return top.Current;
			}
			this.isFinished = true;
		}
	}
}
