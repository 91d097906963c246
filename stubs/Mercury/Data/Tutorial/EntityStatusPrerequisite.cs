// Stand-in for the game's data EntityStatusPrerequisite.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class EntityStatusPrerequisite
	{
	}
}
