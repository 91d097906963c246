// Stand-in for the engine's AnimatorOverrideController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();
		private RuntimeAnimatorController controller;

		public AnimatorOverrideController()
		{
		}

		public AnimatorOverrideController(RuntimeAnimatorController controller)
		{
			this.controller = controller;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => this.controller;
			set => this.controller = value;
		}

		public override AnimationClip[] animationClips => this.controller != null ? this.controller.animationClips : new AnimationClip[0];
		public int overridesCount => this.animationClips.Length;

		public AnimationClip this[string name]
		{
			get
			{
				foreach (KeyValuePair<AnimationClip, AnimationClip> pair in this.overrides)
				{
					if (pair.Key != null && pair.Key.name == name)
					{
						return pair.Value;
					}
				}
				return null;
			}
			set
			{
				foreach (AnimationClip clip in this.animationClips)
				{
					if (clip != null && clip.name == name)
					{
						this.overrides[clip] = value;
					}
				}
			}
		}

		public AnimationClip this[AnimationClip clip]
		{
			get => clip != null && this.overrides.TryGetValue(clip, out AnimationClip value) ? value : null;
			set
			{
				if (clip != null)
				{
					this.overrides[clip] = value;
				}
			}
		}

		public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			overrides.Clear();
			foreach (AnimationClip clip in this.animationClips)
			{
				overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this[clip]));
			}
		}

		public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overrides)
			{
				this[pair.Key] = pair.Value;
			}
		}
	}
}
