// Stand-in for the engine's Rigidbody.
namespace UnityEngine
{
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

		/// <summary>
		/// AddForce, AddTorque, Sleep and WakeUp do nothing and no physics runs, so velocity never
		/// moves the body as in Unity.
		/// </summary>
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
}
