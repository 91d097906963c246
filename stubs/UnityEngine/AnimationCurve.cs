// Stand-in for the engine's AnimationCurve, WeightedMode and WrapMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get => this.keyList.ToArray();
			set
			{
				this.keyList = new List<Keyframe>(value ?? new Keyframe[0]);
				this.keyList.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public Keyframe this[int index] => this.keyList[index];
		public int length => this.keyList.Count;
		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		/// <summary>
		/// Evaluate ignores preWrapMode and postWrapMode and always clamps past the ends, unlike
		/// Unity, which loops or ping-pongs there when asked.
		/// </summary>
		public float Evaluate(float time)
		{
			int count = this.keyList.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1 || time <= this.keyList[0].time)
			{
				return this.keyList[0].value;
			}
			if (time >= this.keyList[count - 1].time)
			{
				return this.keyList[count - 1].value;
			}
			int i = 0;
			while (i < count - 2 && time > this.keyList[i + 1].time)
			{
				i++;
			}
			Keyframe a = this.keyList[i];
			Keyframe b = this.keyList[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f)
			{
				return b.value;
			}
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
			{
				return a.value;
			}
			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}

		public int AddKey(float time, float value)
		{
			return this.AddKey(new Keyframe(time, value));
		}

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < this.keyList.Count; i++)
			{
				if (this.keyList[i].time == key.time)
				{
					return -1;
				}
				if (this.keyList[i].time > key.time)
				{
					this.keyList.Insert(i, key);
					return i;
				}
			}
			this.keyList.Add(key);
			return this.keyList.Count - 1;
		}

		public int MoveKey(int index, Keyframe key)
		{
			this.keyList.RemoveAt(index);
			return this.AddKey(key);
		}

		public void RemoveKey(int index)
		{
			this.keyList.RemoveAt(index);
		}

		/// <summary>
		/// SmoothTangents leaves the key unchanged, unlike Unity, which recomputes its tangents
		/// from its neighbours.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}
	}

	public enum WeightedMode
	{
		None = 0,
		In = 1,
		Out = 2,
		Both = 3
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}
}
