// Stand-in for the engine's AnimationClip, AnimationEvent and RuntimeAnimatorController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public bool isLooping => this.wrapMode == WrapMode.Loop;
		public bool empty => this.length <= 0f;
		public Bounds localBounds { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

		/// <summary>
		/// SampleAnimation changes nothing here, unlike Unity, which sets the object's animated
		/// properties to their values at that time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time)
		{
		}

		public void AddEvent(AnimationEvent evt)
		{
			List<AnimationEvent> list = new List<AnimationEvent>(this.events) { evt };
			this.events = list.ToArray();
		}
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = string.Empty;
		public string stringParameter { get; set; } = string.Empty;
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public float time { get; set; }
		public AnimatorStateInfo animatorStateInfo => default(AnimatorStateInfo);
		public AnimatorClipInfo animatorClipInfo => default(AnimatorClipInfo);
	}

	public class RuntimeAnimatorController : Object
	{
		protected RuntimeAnimatorController()
		{
		}

		public virtual AnimationClip[] animationClips => new AnimationClip[0];
	}
}
