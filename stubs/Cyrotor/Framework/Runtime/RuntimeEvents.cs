// Stand-in for the framework's runtime events and failures.
using System;

namespace Cyrotor.Framework.Runtime
{
	public enum RuntimeChangeAction
	{
		Available,
		Loading,
		Loaded,
		Execute,
		ShutdownStart,
		ShuttingDown,
		Terminate,
		Unload
	}

	public class RuntimeChangeEventArgs : EventArgs
	{
		public RuntimeChangeEventArgs(RuntimeChangeAction action, Runtime runtime)
		{
			this.Action = action;
			this.Runtime = runtime;
		}

		public RuntimeChangeAction Action { get; }

		public Runtime Runtime { get; }
	}

	public class RuntimeExceptionEventArgs : EventArgs
	{
		public RuntimeExceptionEventArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message)
		{
		}

		public RuntimeException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class RuntimeLoadException : RuntimeException
	{
		public RuntimeLoadException(string message, RuntimeModuleConfiguration[] runtimeModuleConfigurations, Exception innerException = null) : base(message, innerException)
		{
			this.RuntimeModuleConfigurations = runtimeModuleConfigurations;
		}

		public RuntimeModuleConfiguration[] RuntimeModuleConfigurations { get; }
	}
}
