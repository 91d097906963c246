// Stand-in for the game's data FormationHelper.
namespace Cyrotor.Mercury.Data.World
{
	public class FormationHelper
	{
	}
}
