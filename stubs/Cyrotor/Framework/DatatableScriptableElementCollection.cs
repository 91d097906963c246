// Stand-in for the framework's asset holding data table elements of one type.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Framework
{
	public class DatatableScriptableElementCollection<T> : ScriptableObject where T : class, IDatatableElement
	{
		public T[] Elements = new T[0];

		public IEnumerable<T> GetElements()
		{
			return this.Elements;
		}

		public void AddToDatabase()
		{
			IDatabase<T> database = Databases.GetDatabase<T>(false);
			foreach (T element in this.Elements)
			{
				database.Add(element);
			}
		}
	}
}
