namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a notification shown as a toast: how long the toast stays on screen.
	/// </summary>
	public class ToastUIMapper : NotificationUIMapper
	{
		/// <summary>
		/// How long the toast is shown, in seconds.
		/// </summary>
		public float DisplayTimeInSeconds;
	}
}
