// Stand-in for the game's data TutorialBinding.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct TutorialBinding
	{
	}
}
