namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// What an army is doing, as the UI names it (each state has its UI mapper).
	/// </summary>
	public enum UIArmyStates
	{
		Idle,
		Moving,
		InBattle,
		Locked,
		LostAtSea,
		CuttingForest,
		AutoExploring,
		Sleeping,
		Healing,
		Defending
	}
}
