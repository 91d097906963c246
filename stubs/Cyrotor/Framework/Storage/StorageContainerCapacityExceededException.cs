// Stand-in for the framework's storage capacity failure.
using System;

namespace Cyrotor.Framework.Storage.Exceptions
{
	public class StorageContainerCapacityExceededException : Exception
	{
		public StorageContainerCapacityExceededException(string message) : base(message)
		{
		}
	}
}
