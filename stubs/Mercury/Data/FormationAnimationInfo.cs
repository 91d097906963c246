// Stand-in for the game's data FormationAnimationInfo.
namespace Cyrotor.Mercury.Data
{
	public class FormationAnimationInfo
	{
	}
}
