namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// How an empire stands toward the local empire, as the UI colours it.
	/// </summary>
	public enum UIDiplomaticAttitude
	{
		None,
		Self,
		Ally,
		Enemy
	}
}
