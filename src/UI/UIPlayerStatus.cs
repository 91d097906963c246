namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The status of a player as the multiplayer UI shows it.
	/// </summary>
	public enum UIPlayerStatus
	{
		None,
		Local,
		OtherActive,
		NoHuman,
		Disconnecting,
		Disconnected,
		Passive,
		Invalid,
		InBattle,
		Ready,
		Playing,
		EndTurnRequested,
		PendingRemainingResources,
		Rehosting
	}
}
