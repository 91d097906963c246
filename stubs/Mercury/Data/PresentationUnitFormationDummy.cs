// Stand-in for the game's data PresentationUnitFormationDummy.
namespace Cyrotor.Mercury.Data
{
	public class PresentationUnitFormationDummy
	{
	}
}
