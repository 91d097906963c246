// Stand-in for the maker's UI board proxy interface: what a board header and its cells are bound to.
namespace Cyrotor.UI.Boards
{
	public interface IUIBoardProxy
	{
		UIBoardComparer Comparer { get; }

		void Sort();
	}
}
