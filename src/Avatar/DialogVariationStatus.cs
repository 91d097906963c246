namespace Cyrotor.Mercury.Avatar
{
	/// <summary>
	/// InvalidData marks a variation that is not to be used.
	/// </summary>
	public enum DialogVariationStatus
	{
		ToDo,
		ToRetake,
		Done,
		InvalidData
	}
}
