namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The status of a player as the multiplayer UI shows it. The end turn window's status items name the same statuses
	/// by how they draw them: an active player (playing, or in a battle) with a border, the others with a background.
	/// </summary>
	public enum UIPlayerStatus
	{
		None,
		Playing,
		Ready,
		InBattle,
		EndTurnRequested,
		PendingRemainingResources,
		Rehosting,
		Local = Playing,
		OtherActive = InBattle,
		Passive = Ready,
		Disconnecting = EndTurnRequested,
		NoHuman = PendingRemainingResources,
		Disconnected = Rehosting,
		Invalid = None
	}
}
