// Stand-in for the framework's service registry.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework
{
	public static class Services
	{
		private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public static event EventHandler<ServiceBindEventArgs> ServiceBound;

		public static void AddService<T>(T service) where T : class
		{
			if (service == null)
			{
				throw new ArgumentNullException(nameof(service));
			}
			lock (Services.services)
			{
				Services.services[typeof(T)] = service;
			}
			Services.ServiceBound?.Invoke(null, new ServiceBindEventArgs(typeof(T), service));
		}

		public static void AddService(Type serviceType, object service)
		{
			if (service == null)
			{
				throw new ArgumentNullException(nameof(service));
			}
			lock (Services.services)
			{
				Services.services[serviceType] = service;
			}
			Services.ServiceBound?.Invoke(null, new ServiceBindEventArgs(serviceType, service));
		}

		public static void RemoveService<T>() where T : class
		{
			lock (Services.services)
			{
				Services.services.Remove(typeof(T));
			}
		}

		public static T GetService<T>() where T : class
		{
			lock (Services.services)
			{
				if (Services.services.TryGetValue(typeof(T), out object service))
				{
					return service as T;
				}
				foreach (object candidate in Services.services.Values)
				{
					if (candidate is T match)
					{
						return match;
					}
				}
			}
			return null;
		}

		public static bool TryGetService<T>(out T service) where T : class
		{
			service = Services.GetService<T>();
			return service != null;
		}

		public static IEnumerator DoWaitForBindService<T>() where T : class
		{
			while (Services.GetService<T>() == null)
			{
				yield return null;
			}
		}

		public static IEnumerator DoWaitForBindService<T>(Action<T> action) where T : class
		{
			T service;
			while ((service = Services.GetService<T>()) == null)
			{
				yield return null;
			}
			action?.Invoke(service);
		}

		public static void Clear()
		{
			lock (Services.services)
			{
				Services.services.Clear();
			}
		}
	}

	public class ServiceBindEventArgs : EventArgs
	{
		public ServiceBindEventArgs(Type serviceType, object service)
		{
			this.ServiceType = serviceType;
			this.Service = service;
		}

		public Type ServiceType { get; }

		public object Service { get; }
	}
}
