// Stand-in for the graphics layer's registry of the instances that serve each render context.
using System.Collections.Generic;

namespace Cyrotor.Graphics
{
	public static class RenderContextAccess
	{
		public static int WarnAboutFailedDependencies;

		private static readonly Dictionary<(System.Type, int), List<object>> instances = new Dictionary<(System.Type, int), List<object>>();

		public static T GetInstance<T>(int context = 0) where T : class
		{
			List<object> list;
			if (RenderContextAccess.instances.TryGetValue((typeof(T), context), out list) && list.Count > 0)
			{
				return list[list.Count - 1] as T;
			}
			return null;
		}

		public static T GetInstance<T>(RenderContextAccessFlags flags) where T : class
		{
			return RenderContextAccess.GetInstance<T>(0);
		}

		public static void AddInstance<T>(int renderContext, T instance) where T : class
		{
			if (instance == null)
			{
				return;
			}
			List<object> list;
			if (!RenderContextAccess.instances.TryGetValue((typeof(T), renderContext), out list))
			{
				list = new List<object>();
				RenderContextAccess.instances.Add((typeof(T), renderContext), list);
			}
			if (!list.Contains(instance))
			{
				list.Add(instance);
			}
		}

		public static void AddInstance<T>(System.Enum renderContext, T instance) where T : class
		{
			RenderContextAccess.AddInstance<T>(System.Convert.ToInt32(renderContext), instance);
		}

		public static void RemoveInstance<T>(System.Enum renderContext, object instance) where T : class
		{
			RenderContextAccess.RemoveInstance<T>(System.Convert.ToInt32(renderContext), instance);
		}

		public static void RemoveInstance<T>(int renderContext, object instance) where T : class
		{
			List<object> list;
			if (RenderContextAccess.instances.TryGetValue((typeof(T), renderContext), out list))
			{
				list.Remove(instance);
			}
		}
	}
}
