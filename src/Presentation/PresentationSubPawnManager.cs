/*
 * Keeps a list of PresentationSubPawn objects and updates them every frame. Load creates the list
 * and publishes this manager in instance slot 0. ResolveDependencies finds the
 * RenderFeatureProvider. Update passes each sub-pawn a visibility flag taken from that provider.
 * Unload detaches and notifies any sub-pawns still in the list.
 */
using System;
using Cyrotor.Graphics.Tools;
using UnityEngine;
using static Cyrotor.Graphics.RenderContextAccess;
namespace Cyrotor.Mercury.Presentation
{
	public class PresentationSubPawnManager : global::Cyrotor.Graphics.LoadableBehaviour
	{
		[SerializeField]
		public PresentationSubPawnVisualConfig PresentationSubPawnVisualConfig;
		[SerializeField]
		private global::Cyrotor.Mercury.Fx.RenderFeatureFlags subPawnGreyMode = global::Cyrotor.Mercury.Fx.RenderFeatureFlags.DefaultValue;
		[NonSerialized]
		private global::Cyrotor.Graphics.Tools.InplaceLinkedList<global::Cyrotor.Mercury.Presentation.PresentationSubPawn> subPawnList;
		[NonSerialized]
		private global::Cyrotor.Mercury.Fx.RenderFeatureProvider renderFeatureProvider;
		/// <summary>
		/// subPawnList is only created in Load, so Register and Unregister work only after Load has
		/// run.
		/// </summary>
		public void Register(global::Cyrotor.Mercury.Presentation.PresentationSubPawn companion)
		{
			subPawnList.Register(companion, true);
		}
		public void Unregister(global::Cyrotor.Mercury.Presentation.PresentationSubPawn companion)
		{
			subPawnList.UnregisterIFN(companion);
		}
		protected void Update()
		{
			if (!base.Loaded) return;
			float greyMode = renderFeatureProvider.ComputeRenderState(subPawnGreyMode);
			// Visibility updates are requested only when the computed state equals exactly 1; any
			// other value, including fractions between 0 and 1, passes false.
			bool bUpdateVisibility = greyMode == 1; 

			subPawnList.Start();
			global::Cyrotor.Mercury.Presentation.PresentationSubPawn item = subPawnList.Next();
			while (item != null)
			{
				// The next item is read before OnUpdate, so the walk does not use the current
				// item's links after its update.
				global::Cyrotor.Mercury.Presentation.PresentationSubPawn next = subPawnList.Next();
				item.OnUpdate(bUpdateVisibility);
				item = next;
			}
			subPawnList.End();
		}
		protected override bool ResolveDependencies()
		{
			bool baseDependenciesResolved = base.ResolveDependencies();
			// A provider that was already found is kept; otherwise slot 0 is looked up. Returning
			// false while it is missing keeps dependencies unresolved.
			renderFeatureProvider = renderFeatureProvider != null ? renderFeatureProvider : GetInstance<global::Cyrotor.Mercury.Fx.RenderFeatureProvider>(0);
			return baseDependenciesResolved && renderFeatureProvider != null;
		}
		protected void OnEnable()
		{
			LoadIFN();
		}
		protected override void Load()
		{
			base.Load();
			subPawnList = new global::Cyrotor.Graphics.Tools.InplaceLinkedList<global::Cyrotor.Mercury.Presentation.PresentationSubPawn>();
			AddInstance(0, this);
		}
		protected override void Unload()
		{
			base.Unload();
			renderFeatureProvider = null;
			// Each item's successor is fetched before the item is unregistered, so the walk
			// continues past it. The item is told of the unload only after it has left the list.
			subPawnList.Start();
			global::Cyrotor.Mercury.Presentation.PresentationSubPawn item = subPawnList.Next();
			while (item != null)
			{
				global::Cyrotor.Mercury.Presentation.PresentationSubPawn next = subPawnList.Next();
				subPawnList.Unregister(item);
				item.OnPresentationSubPawnManagerUnload();
				item = next;
			}
			RemoveInstance<PresentationSubPawnManager>(0, this);
		}
	}
}
