using System.Collections.Generic;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// What the animation needs to know of a pawn definition, loaded once per definition: its
	/// skeleton, what its model holds, the duration of its simple attack and its animator override
	/// controller.
	/// </summary>
	public class PresentationPawnDefinitionAddOn
	{
		private static readonly Dictionary<PresentationPawnAbstractDefinition, PresentationPawnDefinitionAddOn> addOns = new Dictionary<PresentationPawnAbstractDefinition, PresentationPawnDefinitionAddOn>();

		private PresentationPawnDefinitionAddOn(PresentationPawnAbstractDefinition definition)
		{
			this.Definition = definition;
			this.LoadingStatus = LoadingStatusEnum.NotLoaded;
			this.Skeleton = new PawnSkeleton();
		}

		public PresentationPawnAbstractDefinition Definition { get; private set; }

		public LoadingStatusEnum LoadingStatus { get; private set; }

		public PawnSkeleton Skeleton { get; private set; }

		public PawnContentFlags ContentFlags { get; set; }

		/// <summary>
		/// The duration, in seconds, of the simple attack clip.
		/// </summary>
		public float SimpleAttackDuration { get; set; }

		/// <summary>
		/// The controller the definition's pawns play their clips with.
		/// </summary>
		public OverrideController AnimatorOverrideControllerInstance { get; private set; }

		/// <summary>
		/// The add-on of a definition, created the first time it is asked for.
		/// </summary>
		public static PresentationPawnDefinitionAddOn GetOrCreateAddOn(PresentationPawnAbstractDefinition definition)
		{
			if (!PresentationPawnDefinitionAddOn.addOns.TryGetValue(definition, out PresentationPawnDefinitionAddOn addOn))
			{
				addOn = new PresentationPawnDefinitionAddOn(definition);
				PresentationPawnDefinitionAddOn.addOns.Add(definition, addOn);
			}

			return addOn;
		}

		/// <summary>
		/// Forgets every add-on, so that the definitions are loaded again.
		/// </summary>
		public static void ReleaseAll()
		{
			PresentationPawnDefinitionAddOn.addOns.Clear();
		}

		/// <summary>
		/// Gets the definition's animator controller from the animation manager.
		/// </summary>
		public void Load(AnimationManager animationManager)
		{
			this.LoadingStatus = LoadingStatusEnum.Loading;
			this.AnimatorOverrideControllerInstance = animationManager.GetAnimatorOverrideController(Cyrotor.Framework.Guid.Null, this.GetUnityAnimatorDefaultControlerGuid(animationManager));
			this.LoadingStatus = LoadingStatusEnum.Loaded;
		}

		/// <summary>
		/// The guid of the animator controller that the definition's pawns start with; the null guid
		/// when the definition names none.
		/// </summary>
		public Cyrotor.Framework.Guid GetUnityAnimatorDefaultControlerGuid(AnimationManager animationManager)
		{
			PresentationPawnDefinition pawnDefinition = this.Definition as PresentationPawnDefinition;
			return pawnDefinition != null ? pawnDefinition.AnimatorOverrideController.Guid : Cyrotor.Framework.Guid.Null;
		}
	}
}
