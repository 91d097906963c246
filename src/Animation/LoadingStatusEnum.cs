namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// Where the loading of an animation resource stands.
	/// </summary>
	public enum LoadingStatusEnum
	{
		NotLoaded,

		Loading,

		Loaded,

		Failed
	}
}
