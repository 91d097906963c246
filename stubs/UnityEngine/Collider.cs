// Stand-in for the engine's Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and Cloth.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; }
		public Rigidbody attachedRigidbody => this.GetComponentInParent<Rigidbody>();
		/// <summary>
		/// A zero-size box at the transform position, whereas Unity gives the collider's
		/// world-space bounding box.
		/// </summary>
		public Bounds bounds => new Bounds(this.transform.position, Vector3.zero);

		/// <summary>
		/// Always misses here, whereas Unity tests the ray against the collider's shape.
		/// </summary>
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

	public class Cloth : Component
	{
		public bool enabled { get; set; } = true;
		public int clothSolverFrequency { get; set; } = 120;
		public float stiffnessFrequency { get; set; } = 10f;
		public float damping { get; set; }
		public Vector3[] vertices => new Vector3[0];
	}
}
