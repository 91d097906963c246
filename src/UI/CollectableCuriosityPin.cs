/*
 * Map pin for a collectible, driven by its pins subset through the IPin interface. Bind reads the
 * collectible's entry from the subset by the cache's data index, resolves its definition, sets the
 * picto icon and rebuilds the stamp's tags. Unbind clears those tags. Load, show and hide forward
 * to the UIShowable base, and when a hide finishes the pin raises OnVisibleFalse with itself.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CollectableCuriosityPin : UIShowable, IPin
	{
		[NonSerialized]
		internal CollectableCuriosityPinsSubset CollectableCuriosityPinsSubset;

		[SerializeField]
		private UIImage icon;

		public event Action<IPin> OnVisibleFalse;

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
			// The subset must be a CollectableCuriosityPinsSubset, since the cast throws
			// otherwise; the entry is taken by reference from its store.
			ref CollectibleInfo data = ref ((CollectableCuriosityPinsSubset)pinsSubset).GetData(pinCache.DataIndex);
			CollectibleDefinition definition = Utils.GameUtils.GetDefinition<CollectibleDefinition>(data.CollectibleDefinitionName);
			this.icon.Texture = Utils.DataUtils.GetImage(definition.Name, Helpers.DataUtils.ImageSize.Picto);
			// Tags are cleared before deciding, so a pin rebound from another collectible keeps
			// none of its old tags.
			this.Stamp.ClearTags();
			if (definition is NomadicCuriosityDefinition)
			{
				// The food check comes first: a food curiosity gets only the food tag and returns
				// before the science comparison.
				if (TutorialTags.IsFoodCuriosityDefinition(definition.Name))
				{
					this.Stamp.AddTag(TutorialTags.FoodCuriosityTag);
					return;
				}
				if (definition.Name == TutorialTags.ScienceFoodDefinition)
				{
					this.Stamp.AddTag(TutorialTags.ScienceCuriosityTag);
				}
			}
		}

		void IPin.Unbind()
		{
			this.Stamp.ClearTags();
		}

		/// <summary>
		/// Does nothing; the icon and tags set in Bind stay until the next Bind or Unbind.
		/// </summary>
		void IPin.RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// Copied to a local before the null check, the usual pattern for raising an event.
			Action<IPin> onVisibleFalse = this.OnVisibleFalse;
			if (onVisibleFalse == null)
			{
				return;
			}
			onVisibleFalse(this);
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
	}
}
