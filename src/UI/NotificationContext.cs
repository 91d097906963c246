/*
 * Context passed to most per-notification delegates of NotificationDataConfigImpl: standard, toast
 * or immersive.
 */
namespace Cyrotor.Mercury.UI
{
	public enum NotificationContext
	{
		Standard,
		Toast,
		Immersive
	}
}
