// Stand-in for the game's data DatatableElementWithByteKeyCollection.
namespace Cyrotor.Mercury.Data
{
	public class DatatableElementWithByteKeyCollection<T>
	{
	}
}
