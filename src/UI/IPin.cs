/*
 * Contract for a pin that loads when needed and shows and hides. It binds to and refreshes from a
 * pin cache passed by ref together with its subset, and raises OnVisibleFalse with itself as the
 * argument.
 */
using System;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IPin
	{
		event Action<IPin> OnVisibleFalse;

		bool Loaded { get; }

		UITransform UITransform { get; }

		bool AlwaysOnForeground { get; }

		void LoadIfNecessary();

		void Show(bool instant);

		void Hide(bool instant);

		void Bind(ref PinCache pinCache, IPinsSubset pinsSubset);

		void Unbind();

		void RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset);
	}
}
