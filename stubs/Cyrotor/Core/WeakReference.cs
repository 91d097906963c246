// Stand-in for the framework's typed weak reference with a settable target.
namespace Cyrotor
{
	public class WeakReference<T> where T : class
	{
		private readonly System.WeakReference<T> reference;

		public WeakReference(T target)
		{
			this.reference = new System.WeakReference<T>(target);
		}

		public T Target
		{
			get
			{
				return this.reference.TryGetTarget(out T target) ? target : null;
			}

			set
			{
				this.reference.SetTarget(value);
			}
		}

		public bool IsAlive
		{
			get
			{
				object target = this.Target;
				if (target is UnityEngine.Object engineObject)
				{
					return engineObject != null;
				}

				return target != null;
			}
		}

		public static explicit operator WeakReference<T>(T target)
		{
			return new WeakReference<T>(target);
		}
	}
}
