// Stand-in for the maker's UI drag area: raises its drag events.
using System;
using UnityEngine;

namespace Cyrotor.UI.Interactables
{
	public class UIDragArea : UIControl, IUIDragArea
	{
		public event Action<IUIDragArea, Vector2> DragStart;

		public event Action<IUIDragArea, Vector2, Vector2> DragMove;

		public event Action<IUIDragArea, Vector2> DragComplete;

		public bool Dragging { get; private set; }

		public bool AutoMove { get; set; }

		public void StartDrag(Vector2 position)
		{
			this.Dragging = true;
			this.DragStart?.Invoke(this, position);
		}

		public void MoveDrag(Vector2 position, Vector2 delta)
		{
			if (this.Dragging)
			{
				this.DragMove?.Invoke(this, position, delta);
			}
		}

		public void CompleteDrag(Vector2 position)
		{
			if (this.Dragging)
			{
				this.Dragging = false;
				this.DragComplete?.Invoke(this, position);
			}
		}
	}
}
