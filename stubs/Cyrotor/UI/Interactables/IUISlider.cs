// Stand-in for the maker's UI slider interface.
using System;

namespace Cyrotor.UI.Interactables
{
	public interface IUISlider : IUIControl
	{
		event Action<IUISlider, float> ValueChange;

		float CurrentValue { get; }

		UIDragArea Thumb { get; }

		float Min { get; set; }

		float Max { get; set; }

		float Step { get; set; }

		bool IsDragging { get; }

		void CancelDrag();

		void CancelDrag(ref InputEvent inputEvent);

		void SetCurrentValue(float value, bool notify = true, bool instant = false);
	}
}
