// Stand-in for the framework's manually stepped coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Cyrotor
{
	public class Coroutine
	{
		protected readonly Stack<IEnumerator> enumerators = new Stack<IEnumerator>();

		private bool forcedFinished;

		private readonly EventHandler<CoroutineExceptionEventArgs> exceptionHandler;

		private Coroutine waitedCoroutine;

		public Coroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			if (enumerator != null)
			{
				this.enumerators.Push(enumerator);
			}
			this.exceptionHandler = exceptionHandler;
		}

		protected Coroutine()
		{
		}

		public virtual bool IsFinished
		{
			get
			{
				return this.forcedFinished || (this.enumerators.Count == 0 && this.waitedCoroutine == null);
			}

			protected set
			{
				this.forcedFinished = value;
			}
		}

		public Exception Exception { get; private set; }

		public object Current { get; private set; }

		public static Coroutine StartCoroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return new Coroutine(enumerator, exceptionHandler);
		}

		public static Coroutine StartCoroutine(Func<IEnumerator> function, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return Coroutine.StartCoroutine(function(), exceptionHandler);
		}

		public static Coroutine StartCoroutine<T>(Func<T, IEnumerator> function, T parameter, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return Coroutine.StartCoroutine(function(parameter), exceptionHandler);
		}

		public static Coroutine StartCoroutine<T1, T2>(Func<T1, T2, IEnumerator> function, T1 parameter1, T2 parameter2, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			return Coroutine.StartCoroutine(function(parameter1, parameter2), exceptionHandler);
		}

		public static IEnumerator DoWaitForSeconds(float seconds)
		{
			var stopwatch = System.Diagnostics.Stopwatch.StartNew();
			while (stopwatch.Elapsed.TotalSeconds < seconds)
			{
				yield return null;
			}
		}

		public static IEnumerator DoWaitForNumberOfFrames(int numberOfFrames)
		{
			for (int index = 0; index < numberOfFrames; index++)
			{
				yield return null;
			}
		}

		public static IEnumerator DoWaitForever()
		{
			while (true)
			{
				yield return null;
			}
		}

		public virtual void Run()
		{
			if (this.waitedCoroutine != null)
			{
				this.waitedCoroutine.Run();
				if (!this.waitedCoroutine.IsFinished)
				{
					return;
				}
				this.waitedCoroutine = null;
			}

			while (this.enumerators.Count > 0 && !this.forcedFinished)
			{
				IEnumerator top = this.enumerators.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception exception)
				{
					this.enumerators.Clear();
					this.Exception = exception;
					if (this.exceptionHandler != null)
					{
						this.exceptionHandler(this, new CoroutineExceptionEventArgs(exception));
					}
					else
					{
						Diagnostics.LogException(exception);
					}
					return;
				}

				if (!moved)
				{
					this.enumerators.Pop();
					continue;
				}

				this.Current = top.Current;
				if (top.Current is IEnumerator nested)
				{
					this.enumerators.Push(nested);
					continue;
				}
				if (top.Current is Coroutine other && !other.IsFinished)
				{
					this.waitedCoroutine = other;
				}
				return;
			}
		}

		public void RunUntilIsFinished()
		{
			while (!this.IsFinished)
			{
				this.Run();
			}
		}

		public void RunUntilIsFinished(double timeoutInMilliseconds)
		{
			var stopwatch = System.Diagnostics.Stopwatch.StartNew();
			while (!this.IsFinished && stopwatch.Elapsed.TotalMilliseconds < timeoutInMilliseconds)
			{
				this.Run();
			}
		}
	}
}
