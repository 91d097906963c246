// Stand-in for the maker's style mutators receiver: holds the mutator sets added to it.
using System;
using System.Collections.Generic;

namespace Cyrotor.UI.Styles.Scene
{
	public class MutatorsReceiver
	{
		private readonly List<object> mutatorSets = new List<object>();

		public int Count
		{
			get
			{
				return this.mutatorSets.Count;
			}
		}

		public void Add<TTarget, TValue>(MutatorSet<TTarget, TValue> mutatorSet)
		{
			this.mutatorSets.Add(mutatorSet);
		}

		public void Add<TTarget>(MutatorSet<TTarget, UIGradient> mutatorSet)
		{
			this.mutatorSets.Add(mutatorSet);
		}

		public void Add<TTarget>(MutatorSet<TTarget, Cyrotor.Graphics.Text.FontFamily> mutatorSet)
		{
			this.mutatorSets.Add(mutatorSet);
		}

		public IEnumerable<object> MutatorSets
		{
			get
			{
				return this.mutatorSets;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class MutatorsProviderAttribute : Attribute
	{
	}
}
