/*
 * Drop-down for the technology filters. A toggle opens and closes the FiltersGroup list, a summary
 * shows the current filter as a picto or a multi-selection label, and the audio controller plays
 * hover, open/close and pick sounds. PostLoad binds the group with the fixed category list and
 * forwards filter changes to the client, so it must come before any pick; PreUnload undoes that.
 * Closing on focus loss is deferred: focus events set or clear isClosurePending, and
 * SpecificUpdate closes the list only if the flag is still set.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyScreen_Filters : UIComponent, IAudioControllerOwner
	{
		/// <summary>
		/// Order of the filter items in the list; All comes first and is handled separately by
		/// FilterItem and FiltersGroup.
		/// </summary>
		private static readonly UnlockCategory[] FiltersCategory = new UnlockCategory[] {
						UnlockCategory.All,
						UnlockCategory.Infrastructure,
						UnlockCategory.Buildings,
						UnlockCategory.Specializations,
						UnlockCategory.Units,
						UnlockCategory.Resources,
						UnlockCategory.WonderStages,
						UnlockCategory.CityStateFavors,
						UnlockCategory.ResearchAgreements,
						UnlockCategory.NamedAgreements,
						UnlockCategory.Diplomacy,
						UnlockCategory.DepartmentOfPlanificationAndDevelopment
					};

		[SerializeField]
		private TechnologyScreen_FiltersGroup filtersGroup;

		[SerializeField]
		private UIImage filterByPicto;

		[SerializeField]
		private UILabel filterByMulti;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private AudioController audioController;
		/// <summary>
		/// Set when the toggle or a filter item loses focus, and cleared when an item gains focus
		/// or the toggle is clicked. This lets focus move from the toggle into the list without
		/// closing it.
		/// </summary>
		private bool isClosurePending;

		private ITechnologyScreen client;

		public AudioController AudioController
		{
			get
			{
				return audioController;
			}
		}

		/// <summary>
		/// Subscribes after the group has bound its items and selected All.
		/// </summary>
		public void PostLoad(ITechnologyScreen client)
		{
			this.client = client;
			filtersGroup.PostLoad(FiltersCategory);
			filtersGroup.FiltersChanged += FiltersGroup_FiltersChanged;
		}

		public void PreUnload()
		{
			filtersGroup.FiltersChanged -= FiltersGroup_FiltersChanged;
			filtersGroup.PreUnload();
			client = null;
		}

		public void SetFilters(UnlockCategory value)
		{
			filtersGroup.SetFilter(value);
			RefreshText();
		}

		public void SetExpand(bool value, bool instant)
		{
			// Plays the open or close sound only when the visibility actually changes.
			if (filtersGroup.Shown != value)
			{
				audioController.TryTriggerEvent(value ? AudioEvent.Interactivity.DroplistOpen : AudioEvent.Interactivity.DroplistClose);
			}
			toggle.State = value;
			filtersGroup.UpdateVisibility(value, instant);
		}

		/// <summary>
		/// Applies a deferred close once and clears the flag, so repeated calls do nothing until
		/// focus is lost again.
		/// </summary>
		public void SpecificUpdate()
		{
			if (isClosurePending)
			{
				SetExpand(value: false, instant: false);
				isClosurePending = false;
			}
		}

		/// <summary>
		/// Registers the five sound events this component triggers.
		/// </summary>
		void IAudioControllerOwner.InitializeAudioProfile(AudioProfile audioProfile) {
			audioProfile.Initialize(
				AudioEvent.Interactivity.MouseEnter,
				AudioEvent.Interactivity.MouseLeave,
				AudioEvent.Interactivity.DroplistOpen,
				AudioEvent.Interactivity.DroplistItemPick,
				AudioEvent.Interactivity.DroplistClose
				);
		}

		/// <summary>
		/// The toggle is loaded before base.Load; Unload removes the same handlers in reverse
		/// order.
		/// </summary>
		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
			toggle.FocusLoss += Toggle_FocusLoss;
			toggle.MouseEnter += Toggle_MouseEnter;
			toggle.MouseLeave += Toggle_MouseLeave;
			filtersGroup.FilterItemFocusGain += FiltersGroup_FilterItemFocusGain;
			filtersGroup.FilterItemFocusLoss += FiltersGroup_FilterItemFocusLoss;
		}

		protected override void Unload() {
			filtersGroup.FilterItemFocusGain -= FiltersGroup_FilterItemFocusGain;
			filtersGroup.FilterItemFocusLoss -= FiltersGroup_FilterItemFocusLoss;
			toggle.MouseEnter -= Toggle_MouseEnter;
			toggle.MouseLeave -= Toggle_MouseLeave;
			toggle.FocusLoss -= Toggle_FocusLoss;
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}

		private void RefreshText()
		{
			UnlockCategory filter = filtersGroup.Filter;
			// None, meaning nothing is picked, hides both summaries. A value that equals one entry
			// of FiltersCategory, All included, shows that category's picto. A combination such as
			// Units|Resources is not in the array, so the multi label shows instead.
			bool visiblityMulti = (filter != UnlockCategory.None);
			bool visiblityAll = (visiblityMulti && (Array.IndexOf(FiltersCategory, filter) >= 0));
			// The picto's parent is shown or hidden, not the picto itself.
			filterByPicto.UITransform.Parent.VisibleSelf = visiblityAll;
			filterByMulti.UITransform.VisibleSelf = (visiblityMulti && !visiblityAll);

			if (visiblityAll)
			{
				UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(filter);
				// With no mapper the picto has no texture and a white tint.
				filterByPicto.Texture = (uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None);
				filterByPicto.Color = ((uiMapper != null) ? uiMapper.Color : Color.white);
			}
		}

		private void FiltersGroup_FiltersChanged(UnlockCategory filter)
		{
			// The summary is refreshed before the client is told about the change, and the pick
			// sound plays last.
			RefreshText();
			client.OnFiltersChanged(filter);
			audioController.TryTriggerEvent(AudioEvent.Interactivity.DroplistItemPick);
		}

		/// <summary>
		/// A click applies the new state at once and cancels any deferred close; closing also
		/// passes null to SetFocus.
		/// </summary>
		private void Toggle_Switch(IUIToggle source, bool state) {
			SetExpand(state, false);
			isClosurePending = false;
			if (!state)
			{
				UIInteractivityManager.Instance.SetFocus((UIControlResponder)null);
			}
		}

		private void Toggle_FocusLoss(IUIControl source)
		{
			isClosurePending = true;
		}

		private void FiltersGroup_FilterItemFocusGain()
		{
			isClosurePending = false;
		}

		private void FiltersGroup_FilterItemFocusLoss()
		{
			isClosurePending = true;
		}

		private void Toggle_MouseLeave(IUIControl source, Vector2 mousePosition)
		{
			audioController.TryTriggerEvent(AudioEvent.Interactivity.MouseLeave);
		}

		private void Toggle_MouseEnter(IUIControl source, Vector2 mousePosition)
		{
			audioController.TryTriggerEvent(AudioEvent.Interactivity.MouseEnter);
		}
	}
}
