// Stand-in for the framework's attribute naming the service a manager binds.
using System;

namespace Cyrotor.Framework
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class ServiceAttribute : Attribute
	{
		public ServiceAttribute(Type serviceType)
		{
			this.ServiceType = serviceType;
		}

		public Type ServiceType { get; }
	}
}
