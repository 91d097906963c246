// Stand-in for the framework's typed database.
using System.Collections.Generic;

namespace Cyrotor.Framework
{
	public interface IDatabase<T> : IEnumerable<T> where T : class, IDatatableElement
	{
		int Count { get; }

		void Add(T element);

		bool Remove(StaticString name);

		T GetValue(StaticString name);

		T GetValue(StaticString name, T defaultValue);

		bool TryGetValue(StaticString name, out T value);

		T[] GetValues();

		T[] GetOrderedValues();

		TDerived[] GetOrderedValues<TDerived>() where TDerived : class, T;

		bool ContainsKey(StaticString name);

		void Touch(T element);

		void Clear();
	}
}
