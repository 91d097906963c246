/*
 * One slot in a siege or militia row, drawn in one of three states: in progress with a gauge,
 * completed without one, or empty. Each state sets the image, gauge and picto visibility, a style
 * tag and the tutorial stamp tags.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_SiegeUnitItem : UIComponent
	{
		[SerializeField]
		private UIImage unitImage;
		[SerializeField]
		private CircularGauge gauge;
		[SerializeField]
		private UITransform pictoGroup;
		[SerializeField]
		private StyleAdditionalTagListeners styleTagListeners;

		public void Refresh(StaticString definitionName, FixedPoint net, FixedPoint stock, FixedPoint max)
		{
			this.unitImage.Texture = Utils.DataUtils.GetImage(definitionName, DataUtils.ImageSize.Small);
			this.unitImage.UITransform.VisibleSelf = true;

			// The main value is stock over max, and the next value is stock plus net over max,
			// clamped to 0 to 1. For example, stock 4, net 6 and max 10 give 0.4 and 1.0.
			this.gauge.MainValue = (float)(stock / max);
			this.gauge.NextValue = (float)FixedPoint.Clamp((stock + net) / max, FixedPoint.Zero, FixedPoint.One);
			this.gauge.UITransform.VisibleSelf = true;

			this.pictoGroup.VisibleSelf = true;

			this.styleTagListeners.ClearTags();
			this.styleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Preview);

			RefreshTags(definitionName, completed: false);
		}

		public void Refresh(StaticString definitionName)
		{
			this.unitImage.Texture = Utils.DataUtils.GetImage(definitionName, DataUtils.ImageSize.Small);
			this.unitImage.UITransform.VisibleSelf = true;

			this.gauge.UITransform.VisibleSelf = false;

			this.pictoGroup.VisibleSelf = true;

			// A completed slot carries no extra style tag.
			this.styleTagListeners.ClearTags(apply: true);

			RefreshTags(definitionName, completed: true);
		}

		public void Refresh()
		{
			this.unitImage.UITransform.VisibleSelf = false;
			this.gauge.UITransform.VisibleSelf = false;
			pictoGroup.VisibleSelf = false;

			this.styleTagListeners.ClearTags();
			this.styleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Empty);

			RefreshTags(StaticString.Empty, completed: false);
		}

		protected override void Load()
		{
			base.Load();
			styleTagListeners.Reload();
		}

		protected override void Unload()
		{
			styleTagListeners.Unload();
			base.Unload();
		}

		/// <summary>
		/// Leaves the stamp untouched until it is loaded. An empty name clears the stamp's tags
		/// without adding any, and completed slots get a second tag.
		/// </summary>
		private void RefreshTags(StaticString name, bool completed)
		{
			if (Stamp.IsLoaded == false)
				return;
			Stamp.ClearTags();
			if (StaticString.IsNullOrEmpty(name))
				return;
			Stamp.AddTag(TutorialTags.SiegeUnitItemTag);
			if (completed)
				Stamp.AddTag(TutorialTags.SiegeUnitItemCompletedTag);
		}
	}
}
