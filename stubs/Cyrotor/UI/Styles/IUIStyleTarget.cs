// Stand-in for the maker's UI style target interface.
namespace Cyrotor.UI.Styles.Scene
{
	public interface IUIStyleTarget
	{
		ref UIStyleController StyleController { get; }

		bool IsStyleValueApplied(StaticString key);
	}
}
