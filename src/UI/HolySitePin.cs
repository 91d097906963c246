/*
 * A map pin for a holy site from the religion cursor snapshot. Bind looks up the site's district
 * among the local empire's districts, fills a tooltip target from that district's UI mapper and
 * binds the disk tooltip to it. Style tags mark the site Active or Inactive and are reapplied on
 * Bind and on every Refresh. Identity is the district index alone.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class HolySitePin : Pin<ReligionCursorSnapshot.Data.HolySite>
	{
		/// <summary>
		/// A plain property bag; the tooltip reads each field through the provider interfaces.
		/// </summary>
		private class TooltipTarget : ITitleProvider, IImageProvider, IDescriptionProvider, IConstructibleDefinitionProvider, IDebugInfoProvider
		{
			public String Title
			{
				get;
				set;
			}
			public String Description
			{
				get;
				set;
			}
			public UITexture Image
			{
				get;
				set;
			}
			public ConstructibleDefinition ConstructibleDefinition
			{
				get;
				set;
			}
			public String DebugInfo
			{
				get;
				set;
			}
		}
		/// <summary>
		/// Reused across bindings, so fields not reassigned in Bind keep earlier values.
		/// </summary>
		private HolySitePin.TooltipTarget tooltipTarget = new HolySitePin.TooltipTarget();
		[SerializeField]
		private UITooltipDisk tooltip;
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;
		public override void Bind(ReligionCursorSnapshot.Data.HolySite presentationInfo)
		{
			base.Bind(presentationInfo);
			// DistrictIndex is used as an index into the local empire's district list.
			ref DistrictInfo districtInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo.Data[presentationInfo.DistrictIndex];
			UIMapper uiMapper = Utils.DataUtils.GetUIMapper(districtInfo.DistrictDefinitionName);
			// With no mapper, title, description, image and definition keep their previous values;
			// only DebugInfo is always set.
			if (uiMapper != null)
			{
				this.tooltipTarget.Title = Utils.TextUtils.Localize(uiMapper.Title, false);
				this.tooltipTarget.Description = Utils.TextUtils.Localize(uiMapper.Description, false);
				this.tooltipTarget.Image = uiMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip);
				this.tooltipTarget.ConstructibleDefinition = Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(districtInfo.DistrictDefinitionName);
			}
			this.tooltipTarget.DebugInfo = districtInfo.DistrictDefinitionName.ToString();
			this.tooltip.Bind(TooltipUtils.HolySite, this.tooltipTarget, null);
			// Applies the state tags right away on Bind instead of waiting for the next Refresh.
			this.Refresh(presentationInfo.State, true);
		}
		public override void Unbind()
		{
			this.tooltip.Unbind(true);
			base.Unbind();
		}
		public override Boolean IsBoundTo(ReligionCursorSnapshot.Data.HolySite presentationInfo)
		{
			return presentationInfo.DistrictIndex == this.PresentationInfo.DistrictIndex;
		}
		protected override void Load()
		{
			base.Load();
			// Style listeners are reloaded after base.Load and unloaded before base.Unload.
			this.styleTagsListeners.Reload();
		}
		protected override void Unload()
		{
			this.styleTagsListeners.Unload();
			base.Unload();
		}
		protected override void Refresh()
		{
			base.Refresh();
			this.Refresh(this.PresentationInfo.State, false);
		}
		private void Refresh(HolySiteState state, Boolean instant)
		{
			// Clearing first means at most one of Active or Inactive is set; any other state
			// leaves no tag.
			this.styleTagsListeners.ClearTags(false, false);
			switch (state)
			{
			case HolySiteState.Inactive:
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, true, false);
				break;
			case HolySiteState.Active:
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Active, true, false);
				break;
			}
			// Tags take effect only after ApplyTags.
			this.styleTagsListeners.ApplyTags(false);
		}
	}
}
