// Stand-in for the engine's Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 localPositionValue = Vector3.zero;
		private Quaternion localRotationValue = Quaternion.identity;
		private Vector3 localScaleValue = Vector3.one;

		protected Transform()
		{
		}

		public bool hasChanged { get; set; }

		public Transform parent
		{
			get => this.parentTransform;
			set => this.SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while (current.parentTransform != null)
				{
					current = current.parentTransform;
				}
				return current;
			}
		}

		public int childCount => this.children.Count;

		public Vector3 localPosition
		{
			get => this.localPositionValue;
			set
			{
				this.localPositionValue = value;
				this.hasChanged = true;
			}
		}

		public Quaternion localRotation
		{
			get => this.localRotationValue;
			set
			{
				this.localRotationValue = value;
				this.hasChanged = true;
			}
		}

		public Vector3 localScale
		{
			get => this.localScaleValue;
			set
			{
				this.localScaleValue = value;
				this.hasChanged = true;
			}
		}

		public Vector3 position
		{
			get => this.parentTransform == null ? this.localPositionValue : this.parentTransform.localToWorldMatrix.MultiplyPoint3x4(this.localPositionValue);
			set => this.localPosition = this.parentTransform == null ? value : this.parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value);
		}

		public Quaternion rotation
		{
			get => this.parentTransform == null ? this.localRotationValue : this.parentTransform.rotation * this.localRotationValue;
			set => this.localRotation = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles
		{
			get => this.rotation.eulerAngles;
			set => this.rotation = Quaternion.Euler(value);
		}

		public Vector3 localEulerAngles
		{
			get => this.localRotationValue.eulerAngles;
			set => this.localRotation = Quaternion.Euler(value);
		}

		public Vector3 lossyScale
		{
			get
			{
				if (this.parentTransform == null)
				{
					return this.localScaleValue;
				}
				// Multiplies local scales per axis and ignores rotation; Unity derives lossyScale
				// from the world matrix, so a rotated parent with non-uniform scale gives other
				// values.
				return Vector3.Scale(this.parentTransform.lossyScale, this.localScaleValue);
			}
		}

		public Vector3 right
		{
			get => this.rotation * Vector3.right;
			set => this.rotation = Quaternion.FromToRotation(Vector3.right, value);
		}

		public Vector3 up
		{
			get => this.rotation * Vector3.up;
			set => this.rotation = Quaternion.FromToRotation(Vector3.up, value);
		}

		public Vector3 forward
		{
			get => this.rotation * Vector3.forward;
			set => this.rotation = Quaternion.LookRotation(value);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(this.localPositionValue, this.localRotationValue, this.localScaleValue);
				return this.parentTransform == null ? local : this.parentTransform.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix => this.localToWorldMatrix.inverse;

		public void SetParent(Transform p)
		{
			this.SetParent(p, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == this.parentTransform)
			{
				return;
			}
			Transform check = parent;
			while (check != null)
			{
				if (check == this)
				{
					return;
				}
				check = check.parentTransform;
			}
			Vector3 worldPosition = this.position;
			Quaternion worldRotation = this.rotation;
			Vector3 worldScale = this.lossyScale;
			Engine.ChangeActive(this.gameObjectValue, () =>
			{
				if (this.parentTransform != null)
				{
					this.parentTransform.children.Remove(this);
				}
				else
				{
					Engine.RemoveRoot(this.gameObjectValue);
				}
				this.parentTransform = parent;
				if (parent != null)
				{
					parent.children.Add(this);
				}
				else
				{
					Engine.AddRoot(this.gameObjectValue);
				}
			});
			if (worldPositionStays)
			{
				this.position = worldPosition;
				this.rotation = worldRotation;
				if (parent != null)
				{
					Vector3 parentScale = parent.lossyScale;
					this.localScale = new Vector3(
						parentScale.x != 0f ? worldScale.x / parentScale.x : worldScale.x,
						parentScale.y != 0f ? worldScale.y / parentScale.y : worldScale.y,
						parentScale.z != 0f ? worldScale.z / parentScale.z : worldScale.z);
				}
				else
				{
					this.localScale = worldScale;
				}
			}
			this.hasChanged = true;
		}

		internal virtual void CopyLocalFrom(Transform source)
		{
			this.localPositionValue = source.localPositionValue;
			this.localRotationValue = source.localRotationValue;
			this.localScaleValue = source.localScaleValue;
		}

		/// <summary>
		/// Unlinks from the parent list or the root list without the Engine.ChangeActive wrapper
		/// and without keeping the world pose, unlike SetParent.
		/// </summary>
		internal void DetachQuietly()
		{
			if (this.parentTransform != null)
			{
				this.parentTransform.children.Remove(this);
				this.parentTransform = null;
			}
			else
			{
				Engine.RemoveRoot(this.gameObjectValue);
			}
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= this.children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return this.children[index];
		}

		public int GetSiblingIndex()
		{
			if (this.parentTransform == null)
			{
				return Engine.RootIndex(this.gameObjectValue);
			}
			return this.parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (this.parentTransform == null)
			{
				Engine.SetRootIndex(this.gameObjectValue, index);
				return;
			}
			List<Transform> siblings = this.parentTransform.children;
			siblings.Remove(this);
			index = Math.Max(0, Math.Min(index, siblings.Count));
			siblings.Insert(index, this);
		}

		public void SetAsFirstSibling()
		{
			this.SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			this.SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			foreach (Transform child in this.children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public bool IsChildOf(Transform parent)
		{
			Transform current = this;
			while (current != null)
			{
				if (current == parent)
				{
					return true;
				}
				current = current.parentTransform;
			}
			return false;
		}

		public Transform Find(string n)
		{
			if (n == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.gameObjectValue.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n)
		{
			return this.Find(n);
		}

		public Vector3 TransformPoint(Vector3 position) => this.localToWorldMatrix.MultiplyPoint3x4(position);
		public Vector3 TransformPoint(float x, float y, float z) => this.TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 position) => this.worldToLocalMatrix.MultiplyPoint3x4(position);
		public Vector3 InverseTransformPoint(float x, float y, float z) => this.InverseTransformPoint(new Vector3(x, y, z));
		public Vector3 TransformDirection(Vector3 direction) => this.rotation * direction;
		public Vector3 TransformDirection(float x, float y, float z) => this.TransformDirection(new Vector3(x, y, z));
		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(this.rotation) * direction;
		public Vector3 TransformVector(Vector3 vector) => this.localToWorldMatrix.MultiplyVector(vector);
		public Vector3 InverseTransformVector(Vector3 vector) => this.worldToLocalMatrix.MultiplyVector(vector);

		public void Translate(Vector3 translation)
		{
			this.Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World)
			{
				this.position += translation;
			}
			else
			{
				this.position += this.TransformDirection(translation);
			}
		}

		public void Translate(float x, float y, float z)
		{
			this.Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(Vector3 eulers)
		{
			this.Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion delta = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				this.localRotation = this.localRotationValue * delta;
			}
			else
			{
				this.rotation = delta * this.rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			this.Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			this.Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				this.localRotation = this.localRotationValue * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				this.rotation = Quaternion.AngleAxis(angle, axis) * this.rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			this.position = point + q * (this.position - point);
			this.rotation = q * this.rotation;
		}

		public void LookAt(Transform target)
		{
			if (target != null)
			{
				this.LookAt(target.position, Vector3.up);
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			this.LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - this.position;
			if (direction.sqrMagnitude > 0f)
			{
				this.rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this.children.ToArray().GetEnumerator();
		}
	}
}
