// Stand-in for the game's AI EmpireReadyOrderPolicy.
namespace Cyrotor.Mercury.AI
{
	public enum EmpireReadyOrderPolicy
	{
		None = 0,
		All = 1,
		ManualOrders = 2,
	}
}
