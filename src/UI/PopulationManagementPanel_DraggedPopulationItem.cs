/*
 * Represents a dragged population token for one workplace type and count, shown by a count label
 * that follows the mouse. Refresh sets its data and grab offset, and the drag-start and
 * drag-update callbacks keep it positioned relative to its parent.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Windows;
	using UnityEngine;
	using UnityEngine.Serialization;
	using UILabel = Cyrotor.UI.Renderers.UILabel;
	
	public class PopulationManagementPanel_DraggedPopulationItem : UIComponent, IDraggedItem
	{
		[SerializeField]
		private UILabel countLabel;

		private WorkplaceTypes workplaceType = WorkplaceTypes.None;

		public WorkplaceTypes WorkplaceType
		{
			get
			{
				return this.workplaceType;
			}
		}

		private int count;

		public int Count
		{
			get
			{
				return this.count;
			}
		}

		/// <summary>
		/// Grab offset subtracted from the parent-relative mouse position, so the point where the
		/// item was grabbed stays under the cursor.
		/// </summary>
		private Vector2 coordinatesShift = Vector2.zero;

		public void Refresh(WorkplaceTypes workplaceTypes, int count, Vector2 coordinateShift)
		{
			this.workplaceType = workplaceTypes;

			this.count = count;
			this.countLabel.Text = count.ToString();

			this.coordinatesShift = coordinateShift;
		}

		public void Clear()
		{
			this.workplaceType = WorkplaceTypes.None;
			// Count −1 with type None marks the item as empty; the label keeps its last text.
			this.count = -1;
		}

		UITransform IDraggedItem.ItemUITransform
		{
			get
			{
				return this.UITransform;
			}
		}

		void IDraggedItem.OnDragStarted(ref DragDropWindow.Data data)
		{
			this.RefreshPosition(data.GlobalMousePosition);
		}

		void IDraggedItem.OnDragUpdated(ref DragDropWindow.Data data)
		{
			this.RefreshPosition(data.GlobalMousePosition);
		}

		void IDraggedItem.OnDragCancelled(ref DragDropWindow.Data data)
		{
		}

		void IDraggedItem.OnDragCompleted(ref DragDropWindow.Data data)
		{
		}

		/// <summary>
		/// Example: mouse (500,300), parent min (100,50) and shift (10,5) give a position of
		/// (390,245).
		/// </summary>
		private void RefreshPosition(Vector2 mousePosition)
		{
			Vector2 coordinates = mousePosition;

			Rect parentRect = this.UITransform.Parent.GlobalRect;
			coordinates.x -= parentRect.xMin;
			coordinates.y -= parentRect.yMin;

			coordinates -= this.coordinatesShift;

			this.UITransform.Position2D = coordinates;
		}
	}
}
