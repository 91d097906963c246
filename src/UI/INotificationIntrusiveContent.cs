/*
 * Contract for intrusive notification content that loads when needed, unbinds, and changes
 * visibility either instantly or not.
 */
namespace Cyrotor.Mercury.UI
{
	public interface INotificationIntrusiveContent
	{
		bool IsBound { get; }

		void LoadIfNecessary();

		void Unbind();

		void Show(bool instant);

		void Hide(bool instant);

		void UpdateVisibility(bool value, bool instant);
	}
}
