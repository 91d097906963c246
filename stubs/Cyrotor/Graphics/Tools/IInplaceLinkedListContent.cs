// Stand-in for the graphics layer's interface of an item that carries its own links in an intrusive list.
namespace Cyrotor.Graphics.Tools
{
	public interface IInplaceLinkedListContent<T>
	{
		T Next { get; set; }

		T Previous { get; set; }

		bool InList { get; set; }
	}
}
