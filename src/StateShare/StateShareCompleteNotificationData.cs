using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.StateShare
{
	/// <summary>
	/// The data of the notification that a shared state has been played to its end.
	/// </summary>
	public struct StateShareCompleteNotificationData : INotificationData
	{
	}
}
