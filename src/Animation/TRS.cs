using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// A translation, rotation and scale, applied in the order scale, rotate, translate: the pose of
	/// an object or of a bone in world space.
	/// </summary>
	public struct TRS
	{
		public Vector3 Translation;

		public Quaternion Rotation;

		public Vector3 Scale;

		public TRS(Vector3 translation, Quaternion rotation, Vector3 scale)
		{
			this.Translation = translation;
			this.Rotation = rotation;
			this.Scale = scale;
		}

		/// <summary>
		/// The world pose of a transform.
		/// </summary>
		public TRS(Transform transform)
		{
			this.Translation = transform.position;
			this.Rotation = transform.rotation;
			this.Scale = transform.lossyScale;
		}

		/// <summary>
		/// No translation, no rotation, unit scale.
		/// </summary>
		public static TRS Identity
		{
			get
			{
				return new TRS(Vector3.zero, Quaternion.identity, Vector3.one);
			}
		}

		/// <summary>
		/// Takes a point from this pose's space to the space the pose is given in.
		/// </summary>
		public Vector3 Transform(Vector3 point)
		{
			return this.Translation + this.Rotation * Vector3.Scale(this.Scale, point);
		}

		public Vector3 Transform(ref Vector3 point)
		{
			return this.Translation + this.Rotation * Vector3.Scale(this.Scale, point);
		}

		/// <summary>
		/// Takes a direction from this pose's space to the space the pose is given in (rotation
		/// only).
		/// </summary>
		public Vector3 TransformNormal(Vector3 normal)
		{
			return this.Rotation * normal;
		}

		public Vector3 TransformNormal(ref Vector3 normal)
		{
			return this.Rotation * normal;
		}

		/// <summary>
		/// The pose of child, given in this pose's space, in the space this pose is given in.
		/// </summary>
		public TRS Multiply(TRS child)
		{
			return new TRS(this.Transform(child.Translation), this.Rotation * child.Rotation, Vector3.Scale(this.Scale, child.Scale));
		}

		public override string ToString()
		{
			return string.Format("T{0} R{1} S{2}", this.Translation, this.Rotation, this.Scale);
		}
	}
}
