// Stand-in for the maker's UI board cell: a component bound to an entry's value.
namespace Cyrotor.UI.Boards
{
	public class UIBoardCell : UIComponent, IUIBoardCell
	{
		public object Entry { get; private set; }

		public UIBoardColumnDefinition Definition { get; private set; }

		public void Bind(object entry, UIBoardColumnDefinition definition)
		{
			this.Entry = entry;
			this.Definition = definition;
			this.Refresh();
		}

		public virtual int CompareTo(IUIBoardCell other)
		{
			return 0;
		}

		protected virtual void Refresh()
		{
		}
	}
}
