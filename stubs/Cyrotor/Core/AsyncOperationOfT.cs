// Stand-in for the framework's asynchronous operation with a result.
using System;

namespace Cyrotor
{
	public class AsyncOperation<T> : AsyncOperation
	{
		public AsyncOperation()
		{
		}

		public AsyncOperation(Exception exception) : base(exception)
		{
		}

		public AsyncOperation(T result)
		{
			this.Close(result);
		}

		public T Result { get; private set; }

		public AsyncOperation<T> UponCompletion(Action<T> action)
		{
			base.UponCompletion(() => action?.Invoke(this.Result));
			return this;
		}

		public new AsyncOperation<T> UponException(Action<Exception> action)
		{
			base.UponException(action);
			return this;
		}

		public new AsyncOperation<T> UponCancellation(Action action)
		{
			base.UponCancellation(action);
			return this;
		}

		public void Close(T result)
		{
			this.Result = result;
			this.Close();
		}
	}
}
