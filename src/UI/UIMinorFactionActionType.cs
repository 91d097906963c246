namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The actions that the relations panel of a minor faction offers (each has its UI mapper).
	/// </summary>
	public enum UIMinorFactionActionType
	{
		Unset,
		Patron,
		FreePatron,
		Bribe,
		Praise,
		Assimilate
	}
}
