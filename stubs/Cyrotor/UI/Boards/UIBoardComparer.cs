// Stand-in for the maker's UI board comparer: the ordered list of sorting columns.
using System.Collections.Generic;

namespace Cyrotor.UI.Boards
{
	public class UIBoardComparer
	{
		private readonly List<KeyValuePair<StaticString, bool>> orders = new List<KeyValuePair<StaticString, bool>>();

		public int Count
		{
			get
			{
				return this.orders.Count;
			}
		}

		public int FindOrder(StaticString columnName)
		{
			for (int index = 0; index < this.orders.Count; index++)
			{
				if (this.orders[index].Key == columnName)
				{
					return this.orders[index].Value ? index + 1 : -(index + 1);
				}
			}

			return 0;
		}

		public void Push(StaticString columnName, bool ascending)
		{
			for (int index = 0; index < this.orders.Count; index++)
			{
				if (this.orders[index].Key == columnName)
				{
					this.orders.RemoveAt(index);
					break;
				}
			}

			this.orders.Insert(0, new KeyValuePair<StaticString, bool>(columnName, ascending));
		}

		public void Clear()
		{
			this.orders.Clear();
		}
	}
}
