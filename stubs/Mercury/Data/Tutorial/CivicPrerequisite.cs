// Stand-in for the game's data CivicPrerequisite.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct CivicPrerequisite
	{
	}
}
