using System.Collections.Generic;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// An animator controller with its clip overrides, as the animation manager knows it: each clip
	/// name it plays has an animation id, and it says whether the pawns that use it can play the
	/// prepared (looped) attacks.
	/// </summary>
	public class OverrideController
	{
		private readonly Dictionary<string, int> animationIdByClipName = new Dictionary<string, int>();

		public OverrideController(Cyrotor.Framework.Guid controllerGuid, Cyrotor.Framework.Guid overrideControllerGuid)
		{
			this.ControllerGuid = controllerGuid;
			this.OverrideControllerGuid = overrideControllerGuid;
			this.CanUsePreparedAttack = true;
		}

		public Cyrotor.Framework.Guid ControllerGuid { get; private set; }

		public Cyrotor.Framework.Guid OverrideControllerGuid { get; private set; }

		/// <summary>
		/// True when the controller has the prepared attack states.
		/// </summary>
		public bool CanUsePreparedAttack { get; set; }

		/// <summary>
		/// Gives a clip, by name, the animation id the controller plays it with.
		/// </summary>
		public void SetAnimationId(string clipName, int animationId)
		{
			if (!string.IsNullOrEmpty(clipName))
			{
				this.animationIdByClipName[clipName] = animationId;
			}
		}

		/// <summary>
		/// The animation id of the clip named clipName, or -1 when the controller does not play it.
		/// </summary>
		public int GetAnimationId(string clipName)
		{
			return clipName != null && this.animationIdByClipName.TryGetValue(clipName, out int animationId) ? animationId : -1;
		}
	}
}
