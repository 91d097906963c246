/*
 * Shows one military stat: a value label, a row of picto images, an optional up/down arrow and a
 * tooltip. Bind chooses the stat and an enum whose UI mapper supplies the images and tooltip text,
 * then shows the item. Each Refresh formats one value, or a pair, according to the stat. It also
 * stores the force and unit GUIDs that the tooltip and debug orders use. Load collects the images
 * before Bind uses them. In god mode a debug button posts sandbox orders for movement ratio or
 * unit XP. Shift-clicking also arms a latch that makes later refreshes push the movement ratio
 * back to one.
 */
using System;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class MilitarySingleStatItem : UIComponent
	{
		[SerializeField]
		private UILabel statValueLabel;

		[SerializeField]
		private UITransform statImagesGroup;

		/// <summary>
		/// Filled in Load from the image group and set to null in Unload. Every loop treats null as
		/// zero images.
		/// </summary>
		[NonSerialized]
		private UIImage[] statImages;

		[SerializeField]
		private StyleAdditionalTagListeners additionalTagsListeners;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UIImage arrowImage;

		[SerializeField]
		private UIButton debugButton;

		/// <summary>
		/// One target object is reused across binds. Bind sets its text and each Refresh sets its
		/// GUIDs.
		/// </summary>
		[NonSerialized]
		private MilitarySingleStatTooltipTarget militarySingleStatTooltipTarget = new MilitarySingleStatTooltipTarget();

		private UIMilitarySingleStats militaryStat = UIMilitarySingleStats.None;

		private SimulationEntityGUID militaryForceGUID;

		private SimulationEntityGUID unitGUID;

		/// <summary>
		/// Set by a shift-click on the debug button. Cleared by a ctrl-click or by Unbind.
		/// </summary>
		private bool hasBeenGodClicked;

		/// <summary>
		/// The mapper is looked up from mapperEnum, which defaults to the enum's default value. A
		/// missing mapper yields error text in the tooltip title and description instead of
		/// failing.
		/// </summary>
		public void Bind<MapperEnum>(UIMilitarySingleStats statEnum, MapperEnum mapperEnum = default) where MapperEnum : System.Enum
		{
			militaryStat = statEnum;
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(mapperEnum);
			BindStatImages(enumUIMapper);
			militarySingleStatTooltipTarget.Title = enumUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			militarySingleStatTooltipTarget.Description = enumUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper relating to Enum Value: '" + statEnum.ToString() + "' of Type: '" + statEnum.GetType().Name + "'");
			militarySingleStatTooltipTarget.DebugInfo = "Enum Value: '" + statEnum.ToString() + "' of Type: '" + statEnum.GetType().Name + "'";
			UITooltipClassDefinition type = TooltipUtils.MilitarySingleStat;
			// Veterancy switches to its own tooltip class. Support and drop-pod stats pass the
			// stat's name as debug text. Formation upkeep passes the mapper enum's name instead.
			string debugInformation = null;
			switch (statEnum)
			{
			case UIMilitarySingleStats.Veterancy:
				type = TooltipUtils.VeterancySingleStat;
				break;
			case UIMilitarySingleStats.SupportModifier:
			case UIMilitarySingleStats.DroppodModifier:
				debugInformation = statEnum.ToString();
				break;
			case UIMilitarySingleStats.FormationUpkeep:
				debugInformation = mapperEnum.ToString();
				break;
			}
			tooltip?.Bind(type, militarySingleStatTooltipTarget, debugInformation);
			// The arrow is hidden on every bind; callers show it later through SetArrowVisibility.
			SetArrowVisibility(false);
			UITransform.UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Returns the item to its unbound look: hidden, empty label, white untagged images,
		/// cleared GUIDs and latch.
		/// </summary>
		public virtual void Unbind()
		{
			UITransform.UITransform.VisibleSelf = false;
			hasBeenGodClicked = false;
			militaryForceGUID = SimulationEntityGUID.Zero;
			unitGUID = SimulationEntityGUID.Zero;
			militarySingleStatTooltipTarget.Clear();
			statValueLabel.Text = string.Empty;
			int imageCount = statImages?.Length ?? 0;
			for (int i = 0; i < imageCount; i++)
			{
				statImages[i].StyleController.ClearAdditionalTags(false);
				statImages[i].Texture = Cyrotor.UI.UITexture.White;
			}
			tooltip?.Unbind(true);
		}

		public void Refresh(SimulationEntityGUID militaryForceGUID, SimulationEntityGUID unitGUID, Cyrotor.FixedPoint value)
		{
			// Hidden items ignore refreshes, so an item that was never bound or was unbound keeps
			// its empty state.
			if (!UITransform.VisibleSelf)
			{
				return;
			}
			this.militaryForceGUID = militaryForceGUID;
			this.unitGUID = unitGUID;
			// The tooltip targets either the unit or the force, never both. A valid unit GUID
			// zeroes the army GUID.
			militarySingleStatTooltipTarget.ArmyGUID = (this.unitGUID.IsValid ? SimulationEntityGUID.Zero : this.militaryForceGUID);
			militarySingleStatTooltipTarget.UnitGUID = this.unitGUID;
			switch (militaryStat)
			{
			case UIMilitarySingleStats.Health:
				statValueLabel.Text = Utils.GameUtils.MilitaryForce.GetFormattedHealthRatio(value);
				break;
			case UIMilitarySingleStats.MovementRatio:
				statValueLabel.Text = Utils.FormatUtils.FormatAmount(value, true, Rounding.Thousandth);
				// With the latch armed, any refresh showing a ratio other than one posts an order
				// resetting it to one. The order targets the unit if its GUID is valid, else the
				// force.
				if (hasBeenGodClicked && value != Cyrotor.FixedPoint.One)
				{
					SandboxManager.PostOrder(new Cyrotor.Mercury.Interop.OrderChangeMovementRatio(unitGUID.IsValid ? unitGUID : this.militaryForceGUID, 1f));
				}
				break;
			case UIMilitarySingleStats.Veterancy:
				statValueLabel.Text = Utils.FormatUtils.FormatAmount(value);
				// The value, cast to int, is how many leading images get the Active tag. For
				// example, 3 with five images lights the first three and clears the other two.
				SetStatImagesActiveStyle((int)value);
				break;
			case UIMilitarySingleStats.CombatStrength:
			case UIMilitarySingleStats.SupportModifier:
			case UIMilitarySingleStats.DroppodModifier:
				statValueLabel.Text = Utils.FormatUtils.FormatAmount(value);
				break;
			case UIMilitarySingleStats.TotalUpkeep:
			case UIMilitarySingleStats.FormationUpkeep:
				// Upkeep is negated before it is formatted as a money cost.
				statValueLabel.Text = Utils.FormatUtils.FormatMoneyCost(-value);
				break;
			default:
				// An unhandled stat logs an error, and the label keeps its previous text.
				Cyrotor.Diagnostics.LogError("Case: '" + militaryStat.ToString() + "' is not handled and it should be !");
				break;
			}
		}

		/// <summary>
		/// The two-value form shows value against secondValue. CombatStrength and TotalUpkeep have
		/// no case here and reach the default branch.
		/// </summary>
		public void Refresh(SimulationEntityGUID militaryForceGUID, SimulationEntityGUID unitGUID, Cyrotor.FixedPoint value, Cyrotor.FixedPoint secondValue)
		{
			if (!UITransform.VisibleSelf)
			{
				return;
			}
			this.militaryForceGUID = militaryForceGUID;
			this.unitGUID = unitGUID;
			militarySingleStatTooltipTarget.ArmyGUID = (this.unitGUID.IsValid ? SimulationEntityGUID.Zero : this.militaryForceGUID);
			militarySingleStatTooltipTarget.UnitGUID = this.unitGUID;
			switch (militaryStat)
			{
			case UIMilitarySingleStats.Health:
				statValueLabel.Text = Utils.FormatUtils.FormatRatio(value, secondValue);
				break;
			case UIMilitarySingleStats.MovementRatio:
				statValueLabel.Text = Utils.FormatUtils.FormatRatio(value, secondValue, Rounding.Thousandth);
				if (hasBeenGodClicked && value != Cyrotor.FixedPoint.One)
				{
					SandboxManager.PostOrder(new Cyrotor.Mercury.Interop.OrderChangeMovementRatio(unitGUID.IsValid ? unitGUID : this.militaryForceGUID, 1f));
				}
				break;
			case UIMilitarySingleStats.Veterancy:
				statValueLabel.Text = Utils.FormatUtils.FormatRatio(value, secondValue);
				SetStatImagesActiveStyle((int)value);
				break;
			case UIMilitarySingleStats.SupportModifier:
			case UIMilitarySingleStats.DroppodModifier:
				statValueLabel.Text = Utils.FormatUtils.FormatRatio(value, secondValue);
				break;
			case UIMilitarySingleStats.FormationUpkeep:
				statValueLabel.Text = Utils.FormatUtils.FormatRatio(value, secondValue);
				break;
			default:
				Cyrotor.Diagnostics.LogError("Case: '" + militaryStat.ToString() + "' is not handled and it should be !");
				break;
			}
		}

		public void SetTooltipAnchor(UITransform tooltipAnchor, UITooltipAnchorMode anchorMode)
		{
			if (!(tooltip == null))
			{
				tooltip.Anchor = tooltipAnchor;
				tooltip.AnchorMode = anchorMode;
			}
		}

		public void SetArrowVisibility(bool visibility, bool isBoost = true)
		{
			if (!(arrowImage == null))
			{
				arrowImage.UITransform.VisibleSelf = visibility;
				if (visibility)
				{
					// A y scale of -1 flips the arrow for a penalty; x and z keep their current
					// values.
					arrowImage.UITransform.Scale = new Vector3(arrowImage.UITransform.Scale.x, isBoost ? 1 : (-1), arrowImage.UITransform.Scale.z);
				}
			}
		}

		public void SetInactiveTag(bool isInactive, bool instant = false)
		{
			// Tags are rebuilt from scratch each call: clear, then add Inactive if needed, then
			// apply.
			additionalTagsListeners.ClearTags(false, instant);
			if (isInactive)
			{
				additionalTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, false, instant);
			}
			additionalTagsListeners.ApplyTags(instant);
		}

		protected override void Load()
		{
			// The button and image group are loaded before base.Load, and the images are collected
			// after it.
			debugButton?.LoadIfNecessary();
			statImagesGroup.LoadIfNecessary();
			base.Load();
			if (debugButton != null)
			{
				debugButton.LeftClick += DebugButton_LeftClick;
			}
			statImages = statImagesGroup.GetComponentsInChildren<UIImage>();
			additionalTagsListeners.Reload();
		}

		protected override void Unload()
		{
			if (debugButton != null)
			{
				debugButton.LeftClick -= DebugButton_LeftClick;
			}
			statImages = null;
			additionalTagsListeners.Unload();
			base.Unload();
		}

		/// <summary>
		/// Formation upkeep always shows the money resource's picto and color. Every other stat
		/// uses the mapper's picto, or a white texture when there is no mapper.
		/// </summary>
		private void BindStatImages(UIMapper singleStatUIMapper)
		{
			int imageCount = statImages?.Length ?? 0;
			if (militaryStat == UIMilitarySingleStats.FormationUpkeep)
			{
				UIMapper moneyMapper = Utils.DataUtils.GetUIMapper(FormatUtils.ResourceMoneyName);
				for (int i = 0; i < imageCount; i++)
				{
					statImages[i].Texture = moneyMapper.GetImage(DataUtils.ImageSize.Picto);
					statImages[i].Color = moneyMapper.Color;
				}
				return;
			}
			for (int j = 0; j < imageCount; j++)
			{
				statImages[j].Texture = (singleStatUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? Cyrotor.UI.UITexture.White);
			}
		}

		private void SetStatImagesActiveStyle(int numberOfImages)
		{
			int imageCount = statImages?.Length ?? 0;
			for (int i = 0; i < imageCount; i++)
			{
				ref UIStyleController styleController = ref statImages[i].StyleController;
				// The shared accumulator is cleared on each pass, so every image gets only its own
				// tag set.
				Utils.DataUtils.AdditionalTagAcc.Clear();
				if (i < numberOfImages)
				{
					Utils.DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Active);
				}
				styleController.SetAdditionalTags(ref Utils.DataUtils.AdditionalTagAcc, false);
			}
		}

		private void DebugButton_LeftClick(IUIButton button)
		{
			// Works only in god mode and while the item is shown.
			if (!GodMode.Enabled || !UITransform.VisibleSelf)
			{
				return;
			}
			Cyrotor.Mercury.Interop.Order order = null;
			switch (militaryStat)
			{
			case UIMilitarySingleStats.MovementRatio:
				// Ctrl disarms the latch, shift arms it. Either way an order is posted, using the
				// cheat amount clamped to zero or more.
				if (InputUtils.IsCtrlPressed())
				{
					hasBeenGodClicked = false;
				}
				else if (InputUtils.IsShiftPressed())
				{
					hasBeenGodClicked = true;
				}
				order = new Cyrotor.Mercury.Interop.OrderChangeMovementRatio(unitGUID.IsValid ? unitGUID : this.militaryForceGUID, Mathf.Max(1f * CheatUtils.GetCheatAmount(1f, 1f), 0f));
				break;
			case UIMilitarySingleStats.Veterancy:
				// Gives XP from the cheat amount to the one stored unit inside the stored force.
				order = new Cyrotor.Mercury.Interop.OrderChangeUnitsXP(this.militaryForceGUID, new SimulationEntityGUID[1]
				{
					unitGUID
				}, new int[1]
				{
					CheatUtils.GetCheatAmount(100, 100)
				});
				break;
			}
			if (order != null)
			{
				SandboxManager.PostOrder(order);
			}
		}
	}
}
