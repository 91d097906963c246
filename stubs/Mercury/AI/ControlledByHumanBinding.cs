// Stand-in for the game's AI ControlledByHumanBinding.
namespace Cyrotor.Mercury.AI
{
	public enum ControlledByHumanBinding
	{
		None = 0,
		HumanImmedialy = 1,
		IdleAI = 2,
	}
}
