// Stand-in for the maker's UI transform: position, size, anchors, visibility and children.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.UI
{
	public class UITransform : UIComponent
	{
		public UIAtomId MatrixAtomId;

		private bool visibleSelf = true;

		private bool interactiveSelf = true;

		private Rect rect;

		private PerformanceList<UITransform> children;

		public delegate void RefreshChildDelegate<TChild, TData>(TChild child, TData data, int index);

		public delegate void UpdateChildDelegate<TChild>(TChild child);

		private static PerformanceList<UITransform> roots = new PerformanceList<UITransform>(0);

		public event Action<bool, bool> PositionOrSizeChange;

		public event Action<bool, bool> GlobalPositionOrSizeChange;

		public event Action<bool> VisibleGloballyChange;

		public bool VisibleSelf
		{
			get
			{
				return this.visibleSelf;
			}

			set
			{
				if (this.visibleSelf != value)
				{
					bool wasVisible = this.VisibleGlobally;
					this.visibleSelf = value;
					bool isVisible = this.VisibleGlobally;
					if (wasVisible != isVisible)
					{
						this.VisibleGloballyChange?.Invoke(isVisible);
						foreach (UIComponent component in this.GetComponentsInChildren<UIComponent>(true))
						{
							component.NotifyTransformVisibleGloballyChanged(wasVisible, isVisible);
						}
					}
				}
			}
		}

		public new bool VisibleGlobally
		{
			get
			{
				UITransform parent = this.Parent;
				return this.visibleSelf && (parent == null || parent.VisibleGlobally);
			}
		}

		public bool InteractiveSelf
		{
			get
			{
				return this.interactiveSelf;
			}

			set
			{
				if (this.interactiveSelf != value)
				{
					bool wasInteractive = this.InteractiveGlobally;
					this.interactiveSelf = value;
					bool isInteractive = this.InteractiveGlobally;
					if (wasInteractive != isInteractive)
					{
						foreach (UIComponent component in this.GetComponentsInChildren<UIComponent>(true))
						{
							component.NotifyTransformInteractiveGloballyChanged(wasInteractive, isInteractive);
						}
					}
				}
			}
		}

		public bool InteractiveGlobally
		{
			get
			{
				UITransform parent = this.Parent;
				return this.interactiveSelf && (parent == null || parent.InteractiveGlobally);
			}
		}

		public static PerformanceList<UITransform> Roots
		{
			get
			{
				return roots;
			}
		}

		public int GroupIndexGlobally { get; set; }

		public int LayerIdentifierSelf { get; set; }

		public float ResizeWeight { get; set; } = 1f;

		public Vector3 LocalScale
		{
			get
			{
				return this.Scale;
			}

			set
			{
				this.Scale = value;
			}
		}

		public Vector3 Position
		{
			get
			{
				Vector2 position = this.GlobalPosition;
				return new Vector3(position.x, position.y, 0f);
			}

			set
			{
				this.SetGlobalPosition(value);
			}
		}

		public int LayerIdentifierGlobally { get; set; }

		public UITransform Parent
		{
			get
			{
				Transform parent = this.transform != null ? this.transform.parent : null;
				return parent != null ? parent.GetComponent<UITransform>() : null;
			}
		}

		public ref PerformanceList<UITransform> Children
		{
			get
			{
				this.children.Clear();
				if (this.transform != null)
				{
					for (int index = 0; index < this.transform.childCount; index++)
					{
						UITransform child = this.transform.GetChild(index).GetComponent<UITransform>();
						if (child != null)
						{
							this.children.Add(child);
						}
					}
				}

				return ref this.children;
			}
		}

		public float X
		{
			get
			{
				return this.rect.x;
			}

			set
			{
				this.SetRect(new Rect(value, this.rect.y, this.rect.width, this.rect.height));
			}
		}

		public float Y
		{
			get
			{
				return this.rect.y;
			}

			set
			{
				this.SetRect(new Rect(this.rect.x, value, this.rect.width, this.rect.height));
			}
		}

		public float Width
		{
			get
			{
				return this.rect.width;
			}

			set
			{
				this.SetRect(new Rect(this.rect.x, this.rect.y, value, this.rect.height));
			}
		}

		public float Height
		{
			get
			{
				return this.rect.height;
			}

			set
			{
				this.SetRect(new Rect(this.rect.x, this.rect.y, this.rect.width, value));
			}
		}

		public float Left
		{
			get
			{
				return this.rect.x;
			}

			set
			{
				this.X = value;
			}
		}

		public float Top
		{
			get
			{
				return this.rect.y;
			}

			set
			{
				this.Y = value;
			}
		}

		public float Right
		{
			get
			{
				return this.rect.x + this.rect.width;
			}

			set
			{
				this.X = value - this.rect.width;
			}
		}

		public float Bottom
		{
			get
			{
				return this.rect.y + this.rect.height;
			}

			set
			{
				this.Y = value - this.rect.height;
			}
		}

		public Vector2 Position2D
		{
			get
			{
				return new Vector2(this.rect.x, this.rect.y);
			}

			set
			{
				this.SetRect(new Rect(value.x, value.y, this.rect.width, this.rect.height));
			}
		}

		public Vector2 WidthHeight
		{
			get
			{
				return new Vector2(this.rect.width, this.rect.height);
			}

			set
			{
				this.SetRect(new Rect(this.rect.x, this.rect.y, value.x, value.y));
			}
		}

		public Rect Rect
		{
			get
			{
				return this.rect;
			}

			set
			{
				this.SetRect(value);
			}
		}

		public Rect LocalRect
		{
			get
			{
				return new Rect(0f, 0f, this.rect.width, this.rect.height);
			}
		}

		public Vector2 GlobalPosition
		{
			get
			{
				UITransform parent = this.Parent;
				Vector2 position = this.Position2D;
				return parent != null ? parent.GlobalPosition + position : position;
			}
		}

		public Rect GlobalRect
		{
			get
			{
				Vector2 position = this.GlobalPosition;
				return new Rect(position.x, position.y, this.rect.width, this.rect.height);
			}
		}

		public Matrix4x4 LocalToGlobalMatrix
		{
			get
			{
				return Matrix4x4.identity;
			}
		}

		public Vector2 Pivot { get; set; }

		public Vector3 Rotation { get; set; }

		public Vector3 Scale { get; set; } = Vector3.one;

		public UIBorderAnchor LeftAnchor { get; set; }

		public UIBorderAnchor RightAnchor { get; set; }

		public UIBorderAnchor TopAnchor { get; set; }

		public UIBorderAnchor BottomAnchor { get; set; }

		public UIPivotAnchor PivotXAnchor { get; set; }

		public UIPivotAnchor PivotYAnchor { get; set; }

		public void SetGlobalPosition(Vector3 globalPosition)
		{
			UITransform parent = this.Parent;
			Vector2 parentPosition = parent != null ? parent.GlobalPosition : Vector2.zero;
			this.Position2D = new Vector2(globalPosition.x - parentPosition.x, globalPosition.y - parentPosition.y);
		}

		public bool Contains(Vector2 globalPosition)
		{
			Rect globalRect = this.GlobalRect;
			return globalPosition.x >= globalRect.x && globalPosition.x <= globalRect.x + globalRect.width && globalPosition.y >= globalRect.y && globalPosition.y <= globalRect.y + globalRect.height;
		}

		public void ReserveChildren(int count, Transform prefab, string nameTemplate = "Item")
		{
			if (this.transform == null)
			{
				return;
			}

			int index = 0;
			foreach (UITransform child in this.Children.ToArray())
			{
				if (index < count)
				{
					child.VisibleSelf = true;
				}
				else
				{
					child.VisibleSelf = false;
				}

				index++;
			}

			for (; index < count; index++)
			{
				this.InstantiateChild(prefab, nameTemplate + index);
			}
		}

		public void GetComponentsInChildren<T>(System.Collections.Generic.List<T> results, bool includeInactive)
		{
			this.GetComponentsInChildren(includeInactive, results);
		}

		public Coroutine DoReserveChildren(int count, Transform prefab, string nameTemplate = "Item")
		{
			this.ReserveChildren(count, prefab, nameTemplate);
			return null;
		}

		public static implicit operator UITransform(Transform transform)
		{
			return transform != null ? transform.GetComponent<UITransform>() : null;
		}

		public Transform InstantiateChild(Transform prefab, string name = null)
		{
			if (prefab == null)
			{
				return null;
			}

			Transform child = UnityEngine.Object.Instantiate(prefab, this.transform);
			if (name != null && child != null)
			{
				child.name = name;
			}

			if (child != null)
			{
				UITransform childTransform = child.GetComponent<UITransform>();
				if (childTransform != null)
				{
					childTransform.VisibleSelf = true;
				}
			}

			return child;
		}

		public IEnumerator DoInstantiateChild(Transform prefab, WeakReference<UITransform> child, string name = null)
		{
			Transform instance = this.InstantiateChild(prefab, name);
			if (child != null)
			{
				child.Target = instance != null ? instance.GetComponent<UITransform>() : null;
			}
			yield break;
		}

		public IEnumerable<T> GetChildren<T>(bool includeInactives = false, bool isRecursive = false) where T : Component
		{
			List<T> result = new List<T>();
			foreach (UITransform child in this.Children.ToArray())
			{
				if (!includeInactives && !child.VisibleSelf)
				{
					continue;
				}

				T component = child.GetComponent<T>();
				if (component != null)
				{
					result.Add(component);
				}
			}

			return result;
		}

		public void RefreshChildren<TData>(IList<TData> data, RefreshChildDelegate<UITransform, TData> refreshChild)
		{
			this.RefreshChildren<UITransform, TData>(data, refreshChild, null);
		}

		public void RefreshChildren<TChild, TData>(IList<TData> data, RefreshChildDelegate<TChild, TData> refreshChild, UpdateChildDelegate<TChild> hideChild = null) where TChild : Component
		{
			int count = data != null ? data.Count : 0;
			UITransform[] all = this.Children.ToArray();
			for (int index = 0; index < all.Length; index++)
			{
				TChild child = all[index].GetComponent<TChild>();
				if (index < count)
				{
					all[index].VisibleSelf = true;
					if (child != null)
					{
						refreshChild?.Invoke(child, data[index], index);
					}
				}
				else
				{
					all[index].VisibleSelf = false;
					if (child != null)
					{
						hideChild?.Invoke(child);
					}
				}
			}
		}

		public void HideChildren<TChild>(UpdateChildDelegate<TChild> hideChild = null) where TChild : Component
		{
			foreach (UITransform child in this.Children.ToArray())
			{
				TChild component = child.GetComponent<TChild>();
				if (component != null && hideChild != null)
				{
					hideChild(component);
				}

				child.VisibleSelf = false;
			}
		}

		private void SetRect(Rect value)
		{
			bool positionChanged = value.x != this.rect.x || value.y != this.rect.y;
			bool sizeChanged = value.width != this.rect.width || value.height != this.rect.height;
			this.rect = value;
			if (positionChanged || sizeChanged)
			{
				this.PositionOrSizeChange?.Invoke(positionChanged, sizeChanged);
				this.GlobalPositionOrSizeChange?.Invoke(positionChanged, sizeChanged);
				foreach (UIComponent component in this.GetComponents<UIComponent>())
				{
					component.NotifyTransformPositionOrSizeChanged(positionChanged, sizeChanged);
				}
			}
		}
	}
}
