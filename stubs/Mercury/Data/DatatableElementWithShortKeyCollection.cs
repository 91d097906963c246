// Stand-in for the game's data DatatableElementWithShortKeyCollection.
namespace Cyrotor.Mercury.Data
{
	public class DatatableElementWithShortKeyCollection<T>
	{
	}
}
