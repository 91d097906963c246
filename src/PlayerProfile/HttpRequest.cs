using System;
using System.Net;
using Cyrotor.Mercury.HttpRequest;

namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// Base of a request to an online service. A request is started, sends its calls asynchronously,
	/// and closes itself (from any thread) with its outcome. Its owner polls
	/// <see cref="NotifyIfNeeded"/> from the main thread: once the request is closed, the dismissed
	/// action gets it, then it is reset so that it can be started again.
	/// </summary>
	public abstract class HttpRequest
	{
		private readonly Action<HttpRequest> dismissedAction;

		private volatile bool isClosed;

		protected HttpRequest(Action<HttpRequest> dismissedAction)
		{
			this.dismissedAction = dismissedAction;
			this.ResponseState = ResponseState.None;
			this.StatusCode = HttpStatusCode.OK;
		}

		/// <summary>
		/// True between <see cref="Start"/> and the dismissal that follows its close.
		/// </summary>
		public bool IsRunning { get; private set; }

		/// <summary>
		/// True once the request has closed and until it is dismissed.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				return this.isClosed;
			}
		}

		/// <summary>
		/// None when the request succeeded; otherwise what went wrong.
		/// </summary>
		public ResponseState ResponseState { get; private set; }

		/// <summary>
		/// The exception the request closed with, or null when it succeeded.
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// The status code the request closed with (Continue when it failed before any answer).
		/// </summary>
		public HttpStatusCode StatusCode { get; private set; }

		/// <summary>
		/// Called every frame from the main thread. Once the request is closed, hands it to the
		/// dismissed action, clears the close (whether or not a request type's reset calls its
		/// base), resets it and returns true; otherwise returns false.
		/// </summary>
		public virtual bool NotifyIfNeeded()
		{
			if (!this.isClosed)
			{
				return false;
			}

			this.IsRunning = false;
			if (this.dismissedAction != null)
			{
				this.dismissedAction(this);
			}

			this.isClosed = false;
			this.Reset();
			return true;
		}

		/// <summary>
		/// Clears the previous outcome; the request types call it before sending.
		/// </summary>
		protected void Start()
		{
			this.ResponseState = ResponseState.None;
			this.Exception = null;
			this.StatusCode = HttpStatusCode.OK;
			this.IsRunning = true;
			this.isClosed = false;
		}

		/// <summary>
		/// Makes the request ready to start again; the request types also clear their own state.
		/// </summary>
		protected virtual void Reset()
		{
			this.isClosed = false;
			this.IsRunning = false;
		}

		/// <summary>
		/// Closes the request as a success.
		/// </summary>
		protected void Close()
		{
			this.Exception = null;
			this.StatusCode = HttpStatusCode.OK;
			this.ResponseState = ResponseState.None;
			this.isClosed = true;
		}

		/// <summary>
		/// Closes the request as a failure; the status code decides the response state.
		/// </summary>
		protected void Close(Exception exception, HttpStatusCode statusCode)
		{
			this.Exception = exception;
			this.StatusCode = statusCode;
			this.ResponseState = HttpRequest.GetResponseState(statusCode);
			Diagnostics.LogWarning("{0} failed with status {1}: {2}", this.GetType().Name, statusCode, exception != null ? exception.Message : string.Empty);
			this.isClosed = true;
		}

		private static ResponseState GetResponseState(HttpStatusCode statusCode)
		{
			switch (statusCode)
			{
			case HttpStatusCode.Continue:
				return ResponseState.Exception;
			case HttpStatusCode.BadRequest:
				return ResponseState.BadRequest;
			case HttpStatusCode.Unauthorized:
			case HttpStatusCode.Forbidden:
				return ResponseState.Unauthorized;
			case HttpStatusCode.NotFound:
				return ResponseState.NotFound;
			default:
				if ((int)statusCode >= 500)
				{
					return ResponseState.ServiceUnavailable;
				}

				return ResponseState.Exception;
			}
		}
	}
}
