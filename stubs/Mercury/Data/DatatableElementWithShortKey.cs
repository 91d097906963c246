// Stand-in for the game's data DatatableElementWithShortKey.
namespace Cyrotor.Mercury.Data
{
	public class DatatableElementWithShortKey
	{
	}
}
