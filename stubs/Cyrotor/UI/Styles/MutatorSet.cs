// Stand-in for the maker's style mutator set: a named getter and setter on a target type.
using System;

namespace Cyrotor.UI
{
	public class MutatorSet<TTarget, TValue>
	{
		public MutatorSet(StaticString identifier, Func<TTarget, TValue> getter, Action<TTarget, TValue> setter)
		{
			this.Identifier = identifier;
			this.Getter = getter;
			this.Setter = setter;
		}

		public StaticString Identifier { get; }

		public Func<TTarget, TValue> Getter { get; }

		public Action<TTarget, TValue> Setter { get; }

		public TValue Get(TTarget target)
		{
			return this.Getter != null ? this.Getter(target) : default(TValue);
		}

		public void Set(TTarget target, TValue value)
		{
			this.Setter?.Invoke(target, value);
		}
	}
}
