/*
 * Keeps this scale slave registered with the unit holder of the nearest ancestor pawn, re-checking
 * every frame because the pawn's unit or holder can change. On disable the registration is dropped
 * and both references are cleared.
 */
namespace Cyrotor.Mercury.Audio
{
	using Mercury.Presentation;
	using UnityEngine;
	public class PawnAudioScaleSlave : AudioScaleSlave
	{
		private PresentationPawn presentationPawn;
		private PresentationUnitHolder presentationUnitHolder;
		protected override void OnEnable()
		{
			base.OnEnable();
			// Walks up the ancestors and keeps the first PresentationPawn found; if no ancestor
			// has one, the pawn stays null and nothing is registered.
			for (Transform parent = base.transform.parent; parent != null; parent = parent.parent)
			{
				this.presentationPawn = parent.GetComponent<PresentationPawn>();
				if (this.presentationPawn != null)
				{
					break;
				}
			}
			this.UpdatePresentationUnitHolderIfNecessary();
		}
		protected override void OnDisable()
		{
			if (this.presentationUnitHolder != null)
			{
				base.Unregister(this.presentationUnitHolder);
				this.presentationUnitHolder = null;
			}
			this.presentationPawn = null;
			base.OnDisable();
		}
		private void Update()
		{
			this.UpdatePresentationUnitHolderIfNecessary();
		}
		private void UpdatePresentationUnitHolderIfNecessary()
		{
			if (this.presentationPawn == null || this.presentationPawn.PresentationUnit == null || this.presentationPawn.PresentationUnit.PresentationEntityHolder == null)
			{
				return;
			}
			PresentationUnitHolder presentationEntityHolder = this.presentationPawn.PresentationUnit.PresentationEntityHolder;
			// When the holder is unchanged nothing happens, so the registration is not repeated
			// every frame.
			if (this.presentationUnitHolder == presentationEntityHolder)
			{
				return;
			}
			// The old holder is unregistered before the new one is registered, so the slave is
			// never left registered with two holders.
			if (this.presentationUnitHolder != null)
			{
				base.Unregister(this.presentationUnitHolder);
			}
			this.presentationUnitHolder = presentationEntityHolder;
			if (this.presentationUnitHolder != null)
			{
				base.Register(this.presentationUnitHolder);
			}
		}
	}
}
