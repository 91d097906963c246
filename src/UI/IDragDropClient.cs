/*
 * Callbacks that receive the shared drag-drop data by ref on update, cancel and completion.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IDragDropClient
	{
		void OnDragDropUpdated(ref DragDropWindow.Data data);

		void OnDragDropCancelled(ref DragDropWindow.Data data);

		void OnDragDropCompleted(ref DragDropWindow.Data data);
	}
}
