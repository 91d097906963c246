// Stand-in for the maker's index range.
namespace Cyrotor.UI
{
	public struct IndexRange
	{
		public int Start;

		public int End;

		public IndexRange(int start, int end)
		{
			this.Start = start;
			this.End = end;
		}

		public int Count
		{
			get
			{
				return this.End - this.Start;
			}
		}
	}
}
