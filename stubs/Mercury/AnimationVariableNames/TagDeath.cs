// Stand-in for the game's TagDeath.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagDeath
	{
	}
}
