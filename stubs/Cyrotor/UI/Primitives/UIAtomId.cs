// Stand-in for the maker's UI atom identifier.
namespace Cyrotor.UI
{
	public struct UIAtomId
	{
		public static readonly UIAtomId Invalid = new UIAtomId(-1);

		public int Index;

		public UIAtomId(int index)
		{
			this.Index = index;
		}

		public bool IsValid
		{
			get
			{
				return this.Index >= 0;
			}
		}

		public static bool operator ==(UIAtomId left, UIAtomId right)
		{
			return left.Index == right.Index;
		}

		public static bool operator !=(UIAtomId left, UIAtomId right)
		{
			return left.Index != right.Index;
		}

		public override bool Equals(object obj)
		{
			return obj is UIAtomId other && other.Index == this.Index;
		}

		public override int GetHashCode()
		{
			return this.Index;
		}
	}
}
