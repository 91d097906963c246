/*
 * Window contract bound to intrusive data with a callback for manual closure. It can be checked
 * against that data or against a type and id.
 */
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	public interface IIntrusiveWindow
	{
		UIWindow Window { get; }

		void Bind(ref IntrusiveData data, System.Action onManualClose);

		void Unbind();

		bool IsBoundTo(ref IntrusiveData data);

		bool IsBoundTo(IntrusiveData.Type type, int id);

		void RequestClosure();
	}
}
