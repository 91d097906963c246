/*
 * Shows one labelled value in a settlement header, such as population, fortification, extension
 * districts, remaining lifetime or territory count, with an icon, a tooltip and rounded background
 * corners. PostLoad fixes which kind of value the item shows and binds its tooltip. Per
 * settlement, Bind hands the settlement to the tooltip, UpdateVisibility decides whether the item
 * applies, and Refresh writes the value text only while the item is visible. Calls to SetAsFirst,
 * SetAsLast and SetAllCornerRadiuses animate the left and right corner radii, and SpecificUpdate
 * drives those animations. Clicks on the inner button are re-raised through LeftClick.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Modding;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Panels;
using Cyrotor.UI.Text.Events;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Cyrotor.Mercury.UI
{
	public class SettlementScreenHeader_DetailsItem : UIComponent
	{
		public bool IgnorePositionForCornerRadius => ignorePositionForCornerRadius;

		/// <summary>
		/// Raised with no arguments whenever the inner button reports a left click, once Load has
		/// subscribed to it.
		/// </summary>
		public event Action LeftClick;

		/// <summary>
		/// Decides from the bound item type and the settlement whether this item applies, then
		/// shows or hides it and returns the same flag. The None and unknown cases log an error and
		/// hide the item.
		/// </summary>
		public bool UpdateVisibility(SettlementCursorSnapshot.Data settlementCursorSnapshotData)
		{
			bool isApplicable = false;
			switch (settlementDetailItemType)
			{
				case SettlementDetailItemType.Population:
				case SettlementDetailItemType.Fortification:
				case SettlementDetailItemType.Extension:
					isApplicable = true;
					break;
				case SettlementDetailItemType.Lifetime:
					// Remaining lifetime only applies to settlements held by a minor faction.
					isApplicable = settlementCursorSnapshotData.IsOwnedByMinorFaction();
					break;
				case SettlementDetailItemType.Territories:
					// The territory count is shown only when the settlement belongs to the local
					// player's empire.
					isApplicable = settlementCursorSnapshotData.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
					break;
				case SettlementDetailItemType.None:
					Diagnostics.LogError($"A {GetType().Name} should never be bound to {settlementDetailItemType.GetType()} value :'{settlementDetailItemType}'.");
					break;
				default:
					Diagnostics.LogError($"{settlementDetailItemType.GetType()} value :'{settlementDetailItemType}'. Please handle it.'");
					break;
			}
			base.UITransform.VisibleSelf = isApplicable;
			return isApplicable;
		}

		/// <summary>
		/// Must run before UpdateVisibility or Refresh, because it stores the item type both of
		/// them switch on. The type's UI mapper supplies the icon, title and description, and error
		/// text takes their place when no mapper exists.
		/// </summary>
		public void PostLoad(SettlementDetailItemType settlementDetailItemType, string propertyBreakdownName = "")
		{
			this.settlementDetailItemType = settlementDetailItemType;
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(settlementDetailItemType);
			icon.Texture = enumUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
			tooltipTarget.Title = enumUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			tooltipTarget.Description = enumUIMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper for {settlementDetailItemType.GetType()} value :'{settlementDetailItemType}'.");
			// With no breakdown name the tooltip shows the title and description. Otherwise it
			// shows the named property breakdown for the settlement set on tooltipTarget.
			if (string.IsNullOrEmpty(propertyBreakdownName))
			{
				tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget, tooltipTarget);
			}
			else
			{
				tooltip.Bind(TooltipUtils.PropertyBreakdown, tooltipTarget, propertyBreakdownName);
			}
		}

		/// <summary>
		/// Resets the type to None, so a Refresh or UpdateVisibility before the next PostLoad logs
		/// an error.
		/// </summary>
		public void PreUnload()
		{
			tooltipTarget.Clear();
			tooltip.Unbind(true);
			settlementDetailItemType = SettlementDetailItemType.None;
		}

		public void Bind(SettlementCursorSnapshot.Data settlementCursorSnapshotData)
		{
			tooltipTarget.SettlementGUID = settlementCursorSnapshotData.SettlementGUID;
		}

		public void Unbind()
		{
			// Zero detaches the tooltip from any settlement.
			tooltipTarget.SettlementGUID = SimulationEntityGUID.Zero;
		}

		public void Refresh(SettlementCursorSnapshot.Data settlementData)
		{
			// Hidden items are skipped, so UpdateVisibility must run first for the current
			// settlement.
			if (!base.UITransform.VisibleSelf)
			{
				return;
			}
			string valueText = string.Empty;
			switch (settlementDetailItemType)
			{
				case SettlementDetailItemType.Population:
					valueText = Utils.FormatUtils.FormatRatio(settlementData.Population, settlementData.PopulationLimit);
					// Marked inactive when the population is zero or below, or has reached its
					// limit. For example, 3 of 5 stays active, while 5 of 5 and 0 of 5 are
					// inactive.
					SetInactiveTag(settlementData.Population <= 0 || !(settlementData.Population < settlementData.PopulationLimit));
					break;
				case SettlementDetailItemType.Fortification:
					valueText = settlementData.Fortification.ToString();
					SetInactiveTag(settlementData.Fortification <= 0);
					break;
				case SettlementDetailItemType.Extension:
					valueText = settlementData.ExtensionDistrictsCount.ToString();
					break;
				case SettlementDetailItemType.Lifetime:
					valueText = Snapshots.GameSnapshot.PresentationData.EmpireInfo[settlementData.EmpireIndex].RemainingLifeTimeInTurns.Format();
					break;
				case SettlementDetailItemType.Territories:
					valueText = Utils.FormatUtils.FormatAmount(settlementData.TerritoryCount);
					break;
				case SettlementDetailItemType.None:
					Diagnostics.LogError($"A {GetType().Name} should never be bound to {settlementDetailItemType.GetType()} value :'{settlementDetailItemType}'.");
					break;
				default:
					Diagnostics.LogError($"{settlementDetailItemType.GetType()} value :'{settlementDetailItemType}'. Please handle it.'");
					break;
			}
			// An empty text, as left by the None and unknown cases, hides the label instead of
			// showing a blank.
			label.UITransform.VisibleSelf = !string.IsNullOrEmpty(valueText);
			if (label.UITransform.VisibleSelf)
			{
				label.Text = valueText;
			}
		}

		public void SpecificUpdate()
		{
			leftCornerRadiusAnimator.SpecificUpdate();
			rightCornerRadiusAnimator.SpecificUpdate();
		}

		/// <summary>
		/// Clears and re-adds the tags without applying them, then applies once, so the style
		/// changes in a single step. With inactive false, the item ends up with no additional tags
		/// at all.
		/// </summary>
		public void SetInactiveTag(bool inactive, bool instant = false)
		{
			styleTagsListeners.ClearTags(apply: false, instant);
			if (inactive)
			{
				styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, apply: false, instant);
			}
			styleTagsListeners.ApplyTags(instant);
		}

		public void SetAsFirst(bool value)
		{
			// Rounds the left corners to backgroundCornerRadius when true, or squares them to 0
			// when false. The second argument is true while the item is hidden.
			float fcr = (value ? backgroundCornerRadius : 0f);
			leftCornerRadiusAnimator.AnimateTo(fcr, !base.UITransform.VisibleSelf);
		}

		public void SetAsLast(bool value)
		{
			float fcr = (value ? backgroundCornerRadius : 0f);
			rightCornerRadiusAnimator.AnimateTo(fcr, !base.UITransform.VisibleSelf);
		}

		/// <summary>
		/// Sets both sides at once, for an item that is both first and last.
		/// </summary>
		public void SetAllCornerRadiuses(bool value)
		{
			float fcr = (value ? backgroundCornerRadius : 0f);
			leftCornerRadiusAnimator.AnimateTo(fcr, !base.UITransform.VisibleSelf);
			rightCornerRadiusAnimator.AnimateTo(fcr, !base.UITransform.VisibleSelf);
		}

		/// <summary>
		/// The button is loaded before the base load and before LeftClick is subscribed. The
		/// animators read the current radius from the top corners and write it back through the
		/// setters below.
		/// </summary>
		protected override void Load()
		{
			button.LoadIfNecessary();
			base.Load();
			styleTagsListeners.Reload();
			leftCornerRadiusAnimator.Load(() => background.TopLeftRadius, SetLeftCornerRadius);
			rightCornerRadiusAnimator.Load(() => background.TopRightRadius, SetRightCornerRadius);
			button.LeftClick += Button_LeftClick;
		}

		/// <summary>
		/// Mirrors Load, detaching the animators, style tags and click handler before the base
		/// unload.
		/// </summary>
		protected override void Unload()
		{
			styleTagsListeners.Unload();
			leftCornerRadiusAnimator.Unload();
			rightCornerRadiusAnimator.Unload();
			button.LeftClick -= Button_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Top and bottom corners on a side always move together, so one animated value covers the
		/// whole side.
		/// </summary>
		private void SetLeftCornerRadius(float value)
		{
			background.TopLeftRadius = value;
			background.BottomLeftRadius = value;
		}

		private void SetRightCornerRadius(float value)
		{
			background.TopRightRadius = value;
			background.BottomRightRadius = value;
		}

		private void Button_LeftClick(IUIButton button)
		{
			this.LeftClick?.Invoke();
		}

#pragma warning disable 649

		[SerializeField] private UIAbstractImage icon;
		[SerializeField] private UISquircleImage background;
		[SerializeField] private UIButton button;
		[SerializeField] private UITooltip tooltip;
		[SerializeField] private bool ignorePositionForCornerRadius;
		[SerializeField] private StyleAdditionalTagListeners styleTagsListeners;
		[SerializeField] private UILabel label;
		/// <summary>
		/// Radius, in the background's units, used for rounded ends. Zero means square.
		/// </summary>
		[SerializeField] private float backgroundCornerRadius = 8f;
		[SerializeField] private FuzzyFloatAnimator leftCornerRadiusAnimator = new FuzzyFloatAnimator();
		[SerializeField] private FuzzyFloatAnimator rightCornerRadiusAnimator = new FuzzyFloatAnimator();

#pragma warning restore 649

		/// <summary>
		/// Stays None between PreUnload and the next PostLoad.
		/// </summary>
		[NonSerialized] private SettlementDetailItemType settlementDetailItemType;
		/// <summary>
		/// Carries the settlement GUID and the title and description shown by the tooltip.
		/// </summary>
		[NonSerialized] private DetailItemTooltipTarget tooltipTarget = new DetailItemTooltipTarget();
	}
}
