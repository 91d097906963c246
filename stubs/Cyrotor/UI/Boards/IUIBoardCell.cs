// Stand-in for the maker's UI board cell interface.
namespace Cyrotor.UI.Boards
{
	public interface IUIBoardCell
	{
		int CompareTo(IUIBoardCell other);
	}
}
