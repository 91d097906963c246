/*
 * Drives one listing-mode tab in the military forces window. Bind stores the mode, keeps its UI
 * mapper, sets the tooltip description and applies First or Last style tags by the tab's position.
 * The label and tooltip title are filled only by RefreshCount, which localizes the mapper title
 * with a count, so it has to be called after Bind before the tab shows a title. Each toggle switch
 * raises Switch with the stored mode.
 */
using Cyrotor.Mercury.Overlay;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Themes;
using Cyrotor.UI.Themes.Converters;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class AllMilitaryForcesWindow_TabItem : UIComponent
	{
        [SerializeField]
        private UILabel title;

        [SerializeField]
        private UIToggle toggle;

        [SerializeField]
        private UITooltip tooltip;

        [NonSerialized]
        private TitleAndDescription tooltipTarget = new TitleAndDescription();

        [NonSerialized]
        private AllMilitaryForcesWindow.ListingMode mode = AllMilitaryForcesWindow.ListingMode.Count;

        [SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;

		/// <summary>
		/// Kept after Bind so that RefreshCount can rebuild the title whenever the count changes.
		/// </summary>
		private UIMapper uiMapper;

        public event Action<AllMilitaryForcesWindow.ListingMode> Switch;

		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();
			// The style tag listeners are reloaded alongside the component so the tags applied in
			// Bind can take effect.
			styleTagsListeners.Reload();
			toggle.Switch += Toggle_Switch;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			styleTagsListeners.Unload();
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			Switch?.Invoke(mode);
		}

		public void Bind(AllMilitaryForcesWindow.ListingMode mode, bool isFirst, bool isLast)
		{
			this.mode = mode;
			uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(mode);
			tooltipTarget.Description = uiMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper 'AllMilitaryForcesListingMode" + mode.ToString() + "'");
			tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
			// Existing tags are cleared first, so rebinding a tab to a new position does not keep
			// a stale First or Last tag.
			styleTagsListeners.ClearTags(false, false);
			if (isFirst)
			{
				styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.First, false, false);
			}
			if (isLast)
			{
				styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Last, false, false);
			}
			// All tags are applied in one call after the changes; a tab that is both first and
			// last gets both tags.
			styleTagsListeners.ApplyTags(true);
		}

		public void Unbind()
		{
			mode = AllMilitaryForcesWindow.ListingMode.Count;
			uiMapper = null;
			tooltipTarget.Clear();
			tooltip.Unbind(true);
		}

		public void SetState(bool value)
		{
			toggle.State = value;
		}

		public void RefreshCount(int count)
		{
			if (uiMapper != null)
			{
				// The count goes into localizing the mapper title, and the tooltip title then
				// copies the resulting label text.
				title.Text = Utils.TextUtils.Localize(uiMapper.Title, count, false);
				tooltipTarget.Title = title.Text;
			}
			else
			{
				// With no mapper, the label shows the mode name as error text.
				title.Text = Utils.TextUtils.ErrorText(mode.ToString());
				tooltipTarget.Title = Utils.TextUtils.ErrorText("Missing UIMapper");
			}
		}
	}
}
