/*
 * Extends the base coroutine so callers can reach its iterator stack, set the finished flag
 * directly, and get the top iterator's name as its text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor
{
	public class PresentationCoroutine : Coroutine
	{
		/// <summary>Gets a reference on the iterator</summary>
		public Stack<System.Collections.IEnumerator> Enumerators
		{
			get
			{
				return this.enumerators;
			}
		}

		public PresentationCoroutine(System.Collections.IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler) : base(enumerator, exceptionHandler)
		{
		}

		public void SetIsFinished(bool value)
		{
			this.IsFinished = value;
		}

		public override string ToString()
		{
			// When the stack is null or empty, it falls back to the base text.
			if (this.enumerators != null && this.enumerators.Count > 0)
			{
				return this.enumerators.Peek().ToString();
			}
			return base.ToString();
		}

		public Action CoroutineStopped;

		public bool IgnoreTimeout;
	}
}
