using UnityEngine;

namespace IxlaVio.Lipsync
{
	/// <summary>
	/// The lip animation of one spoken line, loaded as an asset and found by its name: the mouth
	/// shapes to show, in time order.
	/// </summary>
	public class LipSyncData : ScriptableObject
	{
		/// <summary>
		/// The mouth shapes of the line; a line without any cannot be played.
		/// </summary>
		public PhonemeMarker[] phonemeData;
	}
}
