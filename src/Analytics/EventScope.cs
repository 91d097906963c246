namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// What a public analytics event is about: the whole application run, or one game session.
	/// </summary>
	public enum EventScope
	{
		Application,

		Session
	}
}
