/*
 * Drives one sort button in the military forces window. Bind stores a sort value and fills the
 * icon, its color and the tooltip from that sort's UI mapper, using visible error text wherever
 * the mapper or one of its fields is missing. Each toggle switch raises Switch with the stored
 * sort, and Unbind resets the sort to None and clears the tooltip.
 */
using Cyrotor.Mercury.Overlay;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class AllMilitaryForcesWindow_SortItem : UIComponent
	{
        [SerializeField]
        private UIImage picto;

        [SerializeField]
        private UIToggle toggle;

        [SerializeField]
        private UITooltip tooltip;

        /// <summary>
        /// Holds the title and description that the tooltip reads; a single instance is reused for
        /// every Bind.
        /// </summary>
        [NonSerialized]
        private TitleAndDescription tooltipTarget = new TitleAndDescription();

        [NonSerialized]
        private AllMilitaryForcesWindow.Sort sort;

        public AllMilitaryForcesWindow.Sort Sort => sort;

        public event Action<AllMilitaryForcesWindow.Sort> Switch;

		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();
			// Subscribing only after the toggle has loaded; Unload removes this same handler.
			toggle.Switch += Toggle_Switch;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// Fires on every switch whatever the new toggle state, carrying the bound sort rather
			// than that state.
			Switch?.Invoke(sort);
		}

		public void Bind(AllMilitaryForcesWindow.Sort sort)
		{
			this.sort = sort;
			UIMapper sortUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(sort);
			// With no mapper, the icon falls back to UITexture.None and the color to white.
			picto.Texture = sortUiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			picto.Color = sortUiMapper?.Color ?? Color.white;
			tooltip.Message = sortUiMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper 'AllMilitaryForcesSort{sort}'");
			UITooltip uITooltip = tooltip;
			TitleAndDescription tooltipTarget = this.tooltipTarget;
			string title = sortUiMapper?.Title;
			if (title == null)
			{
				title = Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			tooltipTarget.Title = title;
			TitleAndDescription tooltipTarget2 = this.tooltipTarget;
			string description = sortUiMapper?.Description;
			if (description == null)
			{
				description = Utils.TextUtils.ErrorText($"Missing UIMapper 'AllMilitaryForcesSort{sort}'");
			}
			tooltipTarget2.Description = description;
			// The tooltip is bound only after its target is fully filled.
			uITooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);
		}

		public void Unbind()
		{
			sort = AllMilitaryForcesWindow.Sort.None;
			tooltipTarget.Clear();
			tooltip.Unbind(true);
		}

		public void SetState(bool value)
		{
			toggle.State = value;
		}
	}
}
