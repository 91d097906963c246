// Stand-in for the graphics layer's intrusive linked list, walked with Start, Next and End.
namespace Cyrotor.Graphics.Tools
{
	public class InplaceLinkedList<T> where T : class, IInplaceLinkedListContent<T>
	{
		private T first;

		private T last;

		private T cursor;

		private bool walking;

		public int Count { get; private set; }

		public void Register(T item, bool atEnd)
		{
			if (item == null || item.InList)
			{
				return;
			}
			item.InList = true;
			if (this.first == null)
			{
				item.Next = null;
				item.Previous = null;
				this.first = item;
				this.last = item;
			}
			else if (atEnd)
			{
				item.Previous = this.last;
				item.Next = null;
				this.last.Next = item;
				this.last = item;
			}
			else
			{
				item.Previous = null;
				item.Next = this.first;
				this.first.Previous = item;
				this.first = item;
			}
			this.Count++;
		}

		public void Unregister(T item)
		{
			if (item == null || !item.InList)
			{
				return;
			}
			if (this.walking && this.cursor == item)
			{
				this.cursor = item.Next;
			}
			if (item.Previous != null)
			{
				item.Previous.Next = item.Next;
			}
			else
			{
				this.first = item.Next;
			}
			if (item.Next != null)
			{
				item.Next.Previous = item.Previous;
			}
			else
			{
				this.last = item.Previous;
			}
			item.Next = null;
			item.Previous = null;
			item.InList = false;
			this.Count--;
		}

		public bool UnregisterIFN(T item)
		{
			if (item == null || !item.InList)
			{
				return false;
			}
			this.Unregister(item);
			return true;
		}

		public void Start()
		{
			this.walking = true;
			this.cursor = this.first;
		}

		public T Next()
		{
			T item = this.cursor;
			if (item != null)
			{
				this.cursor = item.Next;
			}
			return item;
		}

		public void End()
		{
			this.walking = false;
			this.cursor = null;
		}
	}
}
