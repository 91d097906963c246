// Stand-in for the framework's logged message.
using System;
using System.Diagnostics;

namespace Cyrotor
{
	public enum LogLevel
	{
		Debug,
		Info,
		Warning,
		Error,
		Fail,
		Critical
	}

	public class LogMessage
	{
		public LogMessage(LogLevel logLevel, string message, Exception exception)
		{
			this.LogLevel = logLevel;
			this.Message = message;
			this.Exception = exception;
			this.StackFrames = exception != null ? new StackTrace(exception, true).GetFrames() : new StackTrace(2, true).GetFrames();
			this.Time = DateTime.Now;
		}

		public LogLevel LogLevel { get; }

		public string Message { get; }

		public Exception Exception { get; }

		public StackFrame[] StackFrames { get; }

		public DateTime Time { get; }

		public override string ToString()
		{
			return this.Message;
		}
	}
}
