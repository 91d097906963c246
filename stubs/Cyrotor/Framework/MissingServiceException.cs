// Stand-in for the framework's failure raised when a required service is not bound.
using System;

namespace Cyrotor.Framework
{
	public class MissingServiceException : Exception
	{
		public MissingServiceException(Type serviceType) : base("The service '" + serviceType?.FullName + "' is not bound.")
		{
			this.ServiceType = serviceType;
		}

		public Type ServiceType { get; }
	}
}
