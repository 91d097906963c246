// Stand-in for the game's AI EmpireReadyOrderPolicy.
namespace Cyrotor.Mercury.AI
{
	public class EmpireReadyOrderPolicy
	{
	}
}
