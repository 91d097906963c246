// Stand-in for the game's data AIBehaviourState.
namespace Cyrotor.Mercury.Data.AI
{
	/// <summary>
	/// Each state is its own bit, so several can be combined with OR.
	/// </summary>
	[System.Flags]
	public enum AIBehaviourState
	{
		None = 0,
		Conquest = 1 << 0,
		Normal = 1 << 1,
		Undefined = 1 << 2,
		Ally = 1 << 3,
		DiplomaticState_Default = 1 << 4,
		Skirmish_Signal = 1 << 5,
		UnknownWithNoPreviousAgreement = 1 << 6,
	}
}
