// Stand-in for the framework's typed database: holds what is added to it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework
{
	public class Database<T> : IDatabase<T> where T : class, IDatatableElement
	{
		private readonly Dictionary<StaticString, T> elements = new Dictionary<StaticString, T>();

		private readonly List<T> ordered = new List<T>();

		public int Count
		{
			get
			{
				return this.ordered.Count;
			}
		}

		public void Add(T element)
		{
			if (element == null)
			{
				return;
			}
			StaticString name = element.Name ?? StaticString.Empty;
			if (this.elements.TryGetValue(name, out T previous))
			{
				this.ordered.Remove(previous);
			}
			this.elements[name] = element;
			this.ordered.Add(element);
		}

		public bool Remove(StaticString name)
		{
			if (name != null && this.elements.TryGetValue(name, out T element))
			{
				this.elements.Remove(name);
				this.ordered.Remove(element);
				return true;
			}
			return false;
		}

		public T GetValue(StaticString name)
		{
			this.TryGetValue(name, out T value);
			return value;
		}

		public T GetValue(StaticString name, T defaultValue)
		{
			return this.TryGetValue(name, out T value) ? value : defaultValue;
		}

		public bool TryGetValue(StaticString name, out T value)
		{
			if (name == null)
			{
				value = null;
				return false;
			}
			return this.elements.TryGetValue(name, out value);
		}

		public T[] GetValues()
		{
			return this.ordered.ToArray();
		}

		public T[] GetOrderedValues()
		{
			T[] values = this.ordered.ToArray();
			Array.Sort(values, (left, right) => string.CompareOrdinal(left.Name?.ToString(), right.Name?.ToString()));
			return values;
		}

		public TDerived[] GetOrderedValues<TDerived>() where TDerived : class, T
		{
			var values = new List<TDerived>();
			foreach (T value in this.GetOrderedValues())
			{
				if (value is TDerived derived)
				{
					values.Add(derived);
				}
			}
			return values.ToArray();
		}

		public bool ContainsKey(StaticString name)
		{
			return name != null && this.elements.ContainsKey(name);
		}

		public void Touch(T element)
		{
			this.Add(element);
		}

		public void Clear()
		{
			this.elements.Clear();
			this.ordered.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.ordered.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
