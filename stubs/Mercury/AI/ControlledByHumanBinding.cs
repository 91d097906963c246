// Stand-in for the game's AI ControlledByHumanBinding.
namespace Cyrotor.Mercury.AI
{
	public class ControlledByHumanBinding
	{
	}
}
