/*
 * Shows a map pin for a collected curiosity. Binding reads the entry from the pins subset, shows
 * its picto and passes the definition and the entry to two child showables. Each show resets those
 * pieces and replays the reveal. When the collectibles child reports it has finished, the pin asks
 * the subset to mark that curiosity as collected. Reaching the end of hiding raises
 * OnVisibleFalse.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Animations.Scene;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using System;
	using UnityEngine;

	public class CollectedCuriosityPin : UIShowable, IPin
	{
		[SerializeField]
		private Cyrotor.UI.Windows.UIShowable iconShowable;
		[SerializeField]
		private Cyrotor.UI.Renderers.UIImage icon;
		[SerializeField]
		private Cyrotor.UI.Animations.Scene.UIAnimatorComponent collectedAnimator;
		[SerializeField]
		private CuriosityPin_ArtworkAndTitleShowable artworkAndTitleShowable;
		[SerializeField]
		private CuriosityPin_CollectiblesShowable collectiblesShowable;
		/// <summary>
		/// Zero means no curiosity is bound, and CollectiblesShowable_CollectiblesShown skips the
		/// mark-as-collected call while it holds Zero.
		/// </summary>
		[NonSerialized]
		private SimulationEntityGUID curiosityGuid = SimulationEntityGUID.Zero;
		/// <summary>
		/// Set by a cast in Bind, so any other IPinsSubset type passed there throws an invalid
		/// cast.
		/// </summary>
		[NonSerialized]
		private CollectedCuriosityPinsSubset pinsSubset;

		public event System.Action<IPin> OnVisibleFalse;

		UITransform IPin.UITransform
		{
			get
			{
				return this.UITransform;
			}
		}

		bool IPin.AlwaysOnForeground
		{
			get
			{
				return false;
			}
		}

		void IPin.Bind(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
			this.pinsSubset = (CollectedCuriosityPinsSubset)pinsSubset;
			// The entry is taken by reference at pinCache.DataIndex. Its definition name feeds the
			// definition lookup, and its guid is kept for the later collected call.
			ref CollectibleInfo collectibleInfo = ref this.pinsSubset.GetData(pinCache.DataIndex);
			CollectibleDefinition collectibleDefinition = Utils.GameUtils.GetDefinition<CollectibleDefinition>(collectibleInfo.CollectibleDefinitionName);
			this.curiosityGuid = (SimulationEntityGUID)collectibleInfo.SimulationEntityGUID;
			this.icon.Texture = Utils.DataUtils.GetImage(collectibleDefinition.Name, Helpers.DataUtils.ImageSize.Picto);
			// Shown instantly so a freshly bound pin shows its picto before any reveal runs.
			this.iconShowable.Show(true);
			this.artworkAndTitleShowable.Bind(collectibleDefinition);
			this.collectiblesShowable.Bind(ref collectibleInfo);
		}

		/// <summary>
		/// Clearing the guid and the subset means a finish event that arrives after unbinding marks
		/// nothing.
		/// </summary>
		void IPin.Unbind()
		{
			this.artworkAndTitleShowable.Unbind();
			this.collectiblesShowable.Unbind();
			this.icon.Texture = UITexture.None;
			this.curiosityGuid = SimulationEntityGUID.Zero;
			this.pinsSubset = null;
		}

		/// <summary>
		/// Left empty, so a pin shows only what it read at Bind until it is bound again.
		/// </summary>
		void IPin.RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
		}

		void IPin.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}

		void IPin.Show(bool instant)
		{
			base.Show(instant);
		}

		void IPin.Hide(bool instant)
		{
			base.Hide(instant);
		}

		protected override void Load()
		{
			base.Load();
			// The handler is attached only between Load and Unload, and Unload detaches it before
			// calling base.
			this.collectiblesShowable.CollectiblesFinishedShowing += this.CollectiblesShowable_CollectiblesShown;
		}

		protected override void Unload()
		{
			this.collectiblesShowable.CollectiblesFinishedShowing -= this.CollectiblesShowable_CollectiblesShown;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Resetting first makes the reveal replay from its first frame on every show, even
			// after an interrupted one.
			this.ResetCollectedAnimation();
			// Passes false whatever instant was given, so the children always animate their
			// reveal.
			this.StartCollectedAnimation(false);
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// Rewinds the hide animation so the next hide starts from its beginning.
			base.HideAnimator.ResetToBeginning(true);
			// Raised after base has finished hiding, so listeners see the pin fully hidden.
			this.OnVisibleFalse?.Invoke(this);
		}

		private void StartCollectedAnimation(bool instant = false)
		{
			this.iconShowable.Hide(false);
			this.collectedAnimator.Play();
			this.artworkAndTitleShowable.Show(instant);
			this.collectiblesShowable.Show(instant);
		}

		private void ResetCollectedAnimation()
		{
			this.iconShowable.Show(true);
			this.collectedAnimator.ResetToBeginning(true);
			this.artworkAndTitleShowable.Hide(true);
			this.collectiblesShowable.Hide(true);
		}

		private void CollectiblesShowable_CollectiblesShown()
		{
			if (this.curiosityGuid != SimulationEntityGUID.Zero)
			{
				this.pinsSubset?.MarkCuriosityAsCollected(this.curiosityGuid);
			}
		}
	}
}
