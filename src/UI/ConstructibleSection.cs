namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The sections of the constructions panel of the settlement screen.
	/// </summary>
	public enum ConstructibleSection
	{
		None,
		AllConstructibles,
		Undefined,
		Dashboard,
		CompletedConstructibles
	}
}
