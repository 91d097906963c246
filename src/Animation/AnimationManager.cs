using System.Collections.Generic;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// Knows the animation clips that the pawns play and the animator controllers they play them
	/// with: a clip gets an animation id the first time it is met, and a controller with its clip
	/// overrides is created once and shared.
	/// </summary>
	public class AnimationManager
	{
		private static AnimationManager instance;

		private readonly Dictionary<Cyrotor.Framework.Guid, int> animationIdByClipGuid = new Dictionary<Cyrotor.Framework.Guid, int>();

		private readonly List<Cyrotor.Framework.Guid> clipGuids = new List<Cyrotor.Framework.Guid>();

		private readonly Dictionary<KeyValuePair<Cyrotor.Framework.Guid, Cyrotor.Framework.Guid>, OverrideController> overrideControllers = new Dictionary<KeyValuePair<Cyrotor.Framework.Guid, Cyrotor.Framework.Guid>, OverrideController>();

		/// <summary>
		/// The manager, created on first use.
		/// </summary>
		public static AnimationManager Instance
		{
			get
			{
				if (AnimationManager.instance == null)
				{
					AnimationManager.instance = new AnimationManager();
				}

				return AnimationManager.instance;
			}
		}

		/// <summary>
		/// The number of clips that have an animation id.
		/// </summary>
		public int AnimationCount
		{
			get
			{
				return this.clipGuids.Count;
			}
		}

		/// <summary>
		/// The animation id of a clip, given one the first time the clip is met; -1 for no clip.
		/// </summary>
		public int GetAnimationId(ref Cyrotor.Framework.Guid animationClipGuid)
		{
			if (animationClipGuid.IsNull)
			{
				return -1;
			}

			if (!this.animationIdByClipGuid.TryGetValue(animationClipGuid, out int animationId))
			{
				animationId = this.clipGuids.Count;
				this.clipGuids.Add(animationClipGuid);
				this.animationIdByClipGuid.Add(animationClipGuid, animationId);
			}

			return animationId;
		}

		/// <summary>
		/// The clip that has animationId, or the null guid.
		/// </summary>
		public Cyrotor.Framework.Guid GetAnimationClipGuid(int animationId)
		{
			return animationId >= 0 && animationId < this.clipGuids.Count ? this.clipGuids[animationId] : Cyrotor.Framework.Guid.Null;
		}

		/// <summary>
		/// The controller made of a base controller and an override controller, created once.
		/// </summary>
		public OverrideController GetAnimatorOverrideController(Cyrotor.Framework.Guid controllerGuid, Cyrotor.Framework.Guid overrideControllerGuid)
		{
			KeyValuePair<Cyrotor.Framework.Guid, Cyrotor.Framework.Guid> key = new KeyValuePair<Cyrotor.Framework.Guid, Cyrotor.Framework.Guid>(controllerGuid, overrideControllerGuid);
			if (!this.overrideControllers.TryGetValue(key, out OverrideController overrideController))
			{
				overrideController = new OverrideController(controllerGuid, overrideControllerGuid);
				this.overrideControllers.Add(key, overrideController);
			}

			return overrideController;
		}

		/// <summary>
		/// The world pose of a bone of a pawn entry. No baked skeleton pose is loaded here, so a bone
		/// stands at the entry's object space.
		/// </summary>
		public TRS GetBoneTRS(ref PawnManager.PawnEntry pawnEntry, uint boneIndex)
		{
			return pawnEntry.ObjectSpace;
		}
	}
}
