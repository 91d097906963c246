// Stand-in for the engine's Ray, RaycastHit, Plane, Physics and LayerMask.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 originValue;
		private Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.originValue = origin;
			this.directionValue = direction.normalized;
		}

		public Vector3 origin
		{
			get => this.originValue;
			set => this.originValue = value;
		}

		public Vector3 direction
		{
			get => this.directionValue;
			set => this.directionValue = value.normalized;
		}

		public Vector3 GetPoint(float distance) => this.originValue + this.directionValue * distance;

		public override string ToString() => string.Format("Origin: {0}, Dir: {1}", this.originValue, this.directionValue);
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Vector3 barycentricCoordinate { get; set; }
		public int triangleIndex => -1;
		public Vector2 textureCoord => Vector2.zero;
		public Vector2 textureCoord2 => Vector2.zero;
		public Collider collider => null;
		public Rigidbody rigidbody => null;
		public Transform transform => null;
	}

	public struct Plane
	{
		private Vector3 normalValue;
		private float distanceValue;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			this.normalValue = inNormal.normalized;
			this.distanceValue = -Vector3.Dot(this.normalValue, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			this.normalValue = inNormal.normalized;
			this.distanceValue = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			this.normalValue = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			this.distanceValue = -Vector3.Dot(this.normalValue, a);
		}

		public Vector3 normal
		{
			get => this.normalValue;
			set => this.normalValue = value;
		}

		public float distance
		{
			get => this.distanceValue;
			set => this.distanceValue = value;
		}

		public Plane flipped => new Plane(-this.normalValue, -this.distanceValue);

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			this.normalValue = inNormal.normalized;
			this.distanceValue = -Vector3.Dot(this.normalValue, inPoint);
		}

		public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
		{
			this = new Plane(a, b, c);
		}

		public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(this.normalValue, point) + this.distanceValue;
		public bool GetSide(Vector3 point) => this.GetDistanceToPoint(point) > 0f;
		public bool SameSide(Vector3 inPt0, Vector3 inPt1) => this.GetSide(inPt0) == this.GetSide(inPt1);
		public Vector3 ClosestPointOnPlane(Vector3 point) => point - this.normalValue * this.GetDistanceToPoint(point);

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, this.normalValue);
			float ndot = -Vector3.Dot(ray.origin, this.normalValue) - this.distanceValue;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool autoSimulation { get; set; } = true;
		public static bool autoSyncTransforms { get; set; }
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesHitBackfaces { get; set; }

		public static void Simulate(float step)
		{
		}

		public static void SyncTransforms()
		{
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => false;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray ray) => false;
		public static bool Raycast(Ray ray, float maxDistance) => false;
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) => false;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => new RaycastHit[0];
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results) => 0;
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance) => 0;
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) => 0;
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => 0;
		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) => 0;
		public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => new Collider[0];
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results) => 0;
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask) => 0;

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
		}
	}

	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	[Serializable]
	public struct LayerMask
	{
		private static readonly string[] builtInNames = { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI" };
		private int mask;

		public int value
		{
			get => this.mask;
			set => this.mask = value;
		}

		public static implicit operator int(LayerMask mask) => mask.mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(builtInNames, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < builtInNames.Length ? builtInNames[layer] : string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int result = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					result |= 1 << layer;
				}
			}
			return result;
		}
	}
}
