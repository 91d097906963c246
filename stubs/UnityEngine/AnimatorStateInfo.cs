// Stand-in for the engine's AnimatorStateInfo.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly int stateHash;
		private readonly float time;

		internal AnimatorStateInfo(int nameHash, float time)
		{
			this.stateHash = nameHash;
			this.time = time;
		}

		/// <summary>
		/// Unity's fullPathHash also hashes the layer name; here all three match.
		/// </summary>
		public int fullPathHash => this.stateHash;
		public int shortNameHash => this.stateHash;
		public int nameHash => this.stateHash;
		public float normalizedTime => this.time;
		public float length => 0f;
		public float speed => 1f;
		public float speedMultiplier => 1f;
		public int tagHash => 0;
		public bool loop => false;

		public bool IsName(string name) => Animator.StringToHash(name) == this.stateHash;
		public bool IsTag(string tag) => false;
	}
}
