/*
 * Contract for a dragged item: it exposes its UI transform and gets drag start, update, cancel and
 * completion callbacks with the shared data passed by ref.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IDraggedItem
	{
		UITransform ItemUITransform { get; }

		void OnDragStarted(ref DragDropWindow.Data data);

		void OnDragUpdated(ref DragDropWindow.Data data);

		void OnDragCancelled(ref DragDropWindow.Data data);

		void OnDragCompleted(ref DragDropWindow.Data data);
	}
}
