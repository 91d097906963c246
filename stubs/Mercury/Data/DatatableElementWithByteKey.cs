// Stand-in for the game's data DatatableElementWithByteKey.
namespace Cyrotor.Mercury.Data
{
	public class DatatableElementWithByteKey
	{
	}
}
