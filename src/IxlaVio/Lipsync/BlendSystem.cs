using UnityEngine;

namespace IxlaVio.Lipsync
{
	/// <summary>
	/// Shapes a face for the lip animation. A blend system says through isReady whether it has
	/// what it needs; it checks again each time one of its settings changes.
	/// </summary>
	public abstract class BlendSystem : MonoBehaviour
	{
		/// <summary>
		/// Whether the blend system can be used; false until the system has checked its settings.
		/// </summary>
		[System.NonSerialized]
		public bool isReady;

		/// <summary>
		/// Called when one of the blend system's settings changes, so it can update isReady.
		/// </summary>
		public virtual void OnVariableChanged()
		{
		}
	}
}
