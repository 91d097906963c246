// Stand-in for the engine's Collider, its shapes, Rigidbody and Cloth.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; }
		public Rigidbody attachedRigidbody => this.GetComponentInParent<Rigidbody>();
		public Bounds bounds => new Bounds(this.transform.position, Vector3.zero);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			return this.transform.position;
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return this.bounds.ClosestPoint(position);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public Vector3 position { get => this.transform.position; set => this.transform.position = value; }
		public Quaternion rotation { get => this.transform.rotation; set => this.transform.rotation = value; }

		public void MovePosition(Vector3 position)
		{
			this.transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			this.transform.rotation = rot;
		}

		public void AddForce(Vector3 force)
		{
		}

		public void AddTorque(Vector3 torque)
		{
		}

		public void Sleep()
		{
		}

		public void WakeUp()
		{
		}
	}

	public class Cloth : Component
	{
		public bool enabled { get; set; } = true;
		public int clothSolverFrequency { get; set; } = 120;
		public float stiffnessFrequency { get; set; } = 10f;
		public float damping { get; set; }
		public Vector3[] vertices => new Vector3[0];
	}
}
