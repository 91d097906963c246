namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// What a squadron is doing, as the UI names it (each state has its UI mapper).
	/// </summary>
	public enum UISquadronStates
	{
		Idle,
		InAction,
		InBattle,
		Locked,
		Sleeping,
		Healing
	}
}
