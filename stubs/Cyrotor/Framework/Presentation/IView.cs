// Stand-in for the framework's presentation view contract.
using System.Collections;

namespace Cyrotor.Framework.Presentation
{
	public interface IView
	{
		string Name { get; }

		bool IsActive { get; }

		bool IsFocused { get; }

		IEnumerator DoActivate(bool active, params object[] parameters);

		IEnumerator DoFocus(bool focus);

		bool TryCancel(IView other);
	}
}
