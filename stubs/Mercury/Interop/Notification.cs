// Stand-in for the game's notification envelope carrying typed notification data.
namespace Cyrotor.Mercury.Interop
{
	public partial class Notification
	{
	}

	public partial class Notification<T> : Notification
	{
		public T Data;
	}
}
