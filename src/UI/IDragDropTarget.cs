/*
 * Contract for a drop target: it exposes its UI transform and gets start, update, cancel and
 * completion callbacks with the drag data passed by ref.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IDragDropTarget
	{
		UITransform ItemUITransform { get; }

		void OnDragDropStarted(ref DragDropWindow.Data data);

		void OnDragDropUpdated(ref DragDropWindow.Data data);

		void OnDragDropCancelled(ref DragDropWindow.Data data);

		void OnDragDropCompleted(ref DragDropWindow.Data data);
	}
}
