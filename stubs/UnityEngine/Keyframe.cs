// Stand-in for the engine's Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			this.inTangent = 0f;
			this.outTangent = 0f;
			this.inWeight = 0f;
			this.outWeight = 0f;
			this.weightedMode = WeightedMode.None;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
			this.inWeight = 0f;
			this.outWeight = 0f;
			this.weightedMode = WeightedMode.None;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public float inWeight { get; set; }
		public float outWeight { get; set; }
		public WeightedMode weightedMode { get; set; }
	}
}
