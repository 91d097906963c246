// Stand-in for the game's data OdinDatatableElement.
namespace Cyrotor.Mercury.Data
{
	public class OdinDatatableElement
	{
	}
}
