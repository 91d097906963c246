// Stand-in for the maker's UI style item that stores one value of a given type.
namespace Cyrotor.UI.Styles.Data
{
	public abstract class UIStyleItemImpl<T>
	{
	}
}
