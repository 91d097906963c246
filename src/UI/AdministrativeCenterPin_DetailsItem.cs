/*
 * Drives one entry in an administrative center pin's details row, which shows a picto, a formatted
 * number and a tooltip for one item type: trade roads, faith or anti-air combat strength. Bind
 * sets the item type, fills the picto and the tooltip title and description from the enum's UI
 * mapper, and picks the tooltip template. Refresh then writes the value label, animates the label
 * width toward the new text width, and fills the tooltip target's indexes from the same
 * AdministrativeCenterInfo. ShouldShow lets the caller decide visibility from that same info, and
 * SetAsFirst, SetAsLast and ResetCornerRadius round the ends of the row. All width animations go
 * through one animation item that is found in Load and dropped in Unload.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Scripting;
using ITradeRoadsProvider = Cyrotor.Mercury.UI.Tooltips.ITradeRoadsProvider;
using Utils = Cyrotor.Mercury.UI.Utils;

namespace Cyrotor.Mercury.UI
{
	public class AdministrativeCenterPin_DetailsItem : UIShowable
	{
		/// <summary>
		/// Set only by Bind and Unbind; after Unbind it is None, so ShouldShow returns false and
		/// Refresh logs an error.
		/// </summary>
		public AdministrativeCenterPinItemType ItemType { get; private set; }

		/// <summary>
		/// Decides visibility from the center data alone. TradeRoad entries show for every center,
		/// Faith needs a TradeRoadNode center whose owner index is not 255, and
		/// AntiAirCombatStrength also needs a strength above zero, so a node with zero strength
		/// hides that entry. None, Count and unlisted values return false, and unlisted values also
		/// log an error.
		/// </summary>
		public bool ShouldShow(ref AdministrativeCenterInfo administrativeCenterInfo)
		{
			switch (this.ItemType)
			{
				case AdministrativeCenterPinItemType.TradeRoad:
					return true;
				case AdministrativeCenterPinItemType.Faith:
					return administrativeCenterInfo.Type == AdministrativeCenterType.TradeRoadNode && administrativeCenterInfo.TerritoryOwnerEmpireIndex != 255;
				case AdministrativeCenterPinItemType.AntiAirCombatStrength:
					return administrativeCenterInfo.Type == AdministrativeCenterType.TradeRoadNode && administrativeCenterInfo.TerritoryOwnerEmpireIndex != 255 && administrativeCenterInfo.AntiAirCombatStrength > FixedPoint.Zero;
				case AdministrativeCenterPinItemType.None:
				case AdministrativeCenterPinItemType.Count:
					return false;
				default:
					Diagnostics.LogError(this.ItemType.GetType().Name + " value:'" + this.ItemType.ToString() + "' is not handled. Please handle it!");
					return false;
			}
		}

		/// <summary>
		/// Must run before Refresh, because it sets the ItemType that Refresh switches on. Texts
		/// come from the enum's UIMapper; without a mapper the entry still binds, with a white
		/// picto and error texts so the gap is visible on screen.
		/// </summary>
		public void Bind(AdministrativeCenterPinItemType itemType)
		{
			this.ItemType = itemType;
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.ItemType);
			if (enumUIMapper != null)
			{
				this.picto.Texture = enumUIMapper.GetImage(DataUtils.ImageSize.Picto);
				this.tooltipTarget.Title = enumUIMapper.Title;
				this.tooltipTarget.Description = enumUIMapper.Description;
			}
			else
			{
				this.picto.Texture = UITexture.White;
				this.tooltipTarget.Title = Utils.TextUtils.ErrorText("Missing UIMapper");
				this.tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper for " + this.ItemType.GetType().Name + " value:'" + this.ItemType.ToString() + "'");
			}
			this.tooltipTarget.DebugInfo = this.ItemType.ToString();
			// The tooltip template follows the item type: Faith and TradeRoad get their own
			// templates, and every other type, AntiAirCombatStrength included, uses the plain
			// title and description template.
			if (this.ItemType == AdministrativeCenterPinItemType.Faith)
			{
				this.tooltip.Bind(TooltipUtils.Faith, this.tooltipTarget, null);
				return;
			}
			if (this.ItemType == AdministrativeCenterPinItemType.TradeRoad)
			{
				this.tooltip.Bind(TooltipUtils.TradeRoadNode, this.tooltipTarget, null);
				return;
			}
			this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
		}

		/// <summary>
		/// Clearing the tooltip target also resets the indexes written by Refresh back to -1, null
		/// and 0.
		/// </summary>
		public void Unbind()
		{
			this.ItemType = AdministrativeCenterPinItemType.None;
			this.tooltip.Unbind(true);
			this.tooltipTarget.Clear();
		}

		/// <summary>
		/// Both steps read the same info passed by ref; instant makes the width change jump instead
		/// of animating.
		/// </summary>
		public void Refresh(ref AdministrativeCenterInfo administrativeCenterInfo, bool instant = false)
		{
			this.RefreshValue(ref administrativeCenterInfo, instant);
			this.RefreshTooltipTarget(ref administrativeCenterInfo);
		}

		/// <summary>
		/// Rounds the left corners for the first entry of a row and SetAsLast rounds the right
		/// ones, so a lone entry given both calls gets all four corners at backgroundCornerRadius
		/// (6 by default); passing false squares those corners again.
		/// </summary>
		public void SetAsFirst(bool value)
		{
			float topLeftRadius = value ? this.backgroundCornerRadius : 0f;
			this.background.TopLeftRadius = topLeftRadius;
			this.background.BottomLeftRadius = topLeftRadius;
		}

		public void SetAsLast(bool value)
		{
			float topRightRadius = value ? this.backgroundCornerRadius : 0f;
			this.background.TopRightRadius = topRightRadius;
			this.background.BottomRightRadius = topRightRadius;
		}

		public void ResetCornerRadius()
		{
			this.background.TopLeftRadius = 0f;
			this.background.BottomLeftRadius = 0f;
			this.background.TopRightRadius = 0f;
			this.background.BottomRightRadius = 0f;
		}

		/// <summary>
		/// The animator is loaded first so its Width item can be found. PlayWidthAnimator writes
		/// into the cached item, so it must not run before Load or after Unload.
		/// </summary>
		protected override void Load()
		{
			this.labelWidthAnimator.LoadIfNecessary();
			base.Load();
			this.widthAnimationItem = this.labelWidthAnimator.FindItem<float>(ItemIdentifiers.Width, null);
		}

		protected override void Unload()
		{
			this.widthAnimationItem = null;
			base.Unload();
		}

		/// <summary>
		/// Showing grows the entry from width 0 to its current width; hiding plays the same bounds
		/// in reverse.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.PlayWidthAnimator(true, 0f, this.UITransform.Width, instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.PlayWidthAnimator(false, 0f, this.UITransform.Width, instant);
		}

		/// <summary>
		/// Picks the number for the bound type: the trade road count converted to FixedPoint, the
		/// anti-air strength or the faith produced. It formats that number rounded, then animates
		/// from the current width to the width the new text needs.
		/// </summary>
		private void RefreshValue(ref AdministrativeCenterInfo administrativeCenterInfo, bool instant = false)
		{
			FixedPoint fixedPoint = FixedPoint.Zero;
			switch (this.ItemType)
			{
				case AdministrativeCenterPinItemType.TradeRoad:
					fixedPoint = (FixedPoint)administrativeCenterInfo.TradeRoadCount;
					break;
				case AdministrativeCenterPinItemType.AntiAirCombatStrength:
					fixedPoint = administrativeCenterInfo.AntiAirCombatStrength;
					break;
				case AdministrativeCenterPinItemType.Faith:
					fixedPoint = administrativeCenterInfo.FaithProduced;
					break;
				// None and Count are not real item types, so the value stays zero after the error
				// is logged.
				case AdministrativeCenterPinItemType.None:
				case AdministrativeCenterPinItemType.Count:
					Diagnostics.LogError(this.ItemType.GetType().Name + " value: '" + this.ItemType.ToString() + "' should not be bound to a " + base.GetType().Name + ".");
					break;
				default:
					Diagnostics.LogError(this.ItemType.GetType().Name + " value: '" + this.ItemType.ToString() + "' is not handled. Please handle it!");
					break;
			}
			// Read before the text changes, so this is the width the old text was shown at.
			float width = this.UITransform.Width;
			this.valueLabel.Text = Utils.FormatUtils.FormatAmount(fixedPoint, true, Rounding.Round, false, 0, false);
			float textWidthWithMargins = this.valueLabel.TextWidthWithMargins;
			// Pins the label to the old width so the text does not jump, then animates from the
			// old to the new width, for example 40 to 52 when a longer number arrives. Widths that
			// Mathf.Approximately calls equal skip the animation.
			this.valueLabel.UITransform.Width = width;
			if (!Mathf.Approximately(width, textWidthWithMargins))
			{
				this.PlayWidthAnimator(true, width, textWidthWithMargins, instant);
			}
		}

		/// <summary>
		/// Fills the index fields that tooltip templates read through the provider interfaces; -1
		/// and null mark data a type does not use.
		/// </summary>
		private void RefreshTooltipTarget(ref AdministrativeCenterInfo administrativeCenterInfo)
		{
			switch (this.ItemType)
			{
				// Anti-air entries carry the same trade road data as TradeRoad entries, with no
				// territory or religion.
				case AdministrativeCenterPinItemType.TradeRoad:
				case AdministrativeCenterPinItemType.AntiAirCombatStrength:
					this.tooltipTarget.TerritoryIndex = -1;
					this.tooltipTarget.ReligionIndex = -1;
					this.tooltipTarget.TradeRoadCount = administrativeCenterInfo.TradeRoadCount;
					this.tooltipTarget.TradeRoadIndexes = administrativeCenterInfo.TradeRoadIndexes;
					return;
				case AdministrativeCenterPinItemType.Faith:
					this.tooltipTarget.TerritoryIndex = administrativeCenterInfo.TerritoryIndex;
					// The religion comes from the local religion snapshot, not from the center
					// info.
					this.tooltipTarget.ReligionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;
					this.tooltipTarget.TradeRoadCount = 0;
					this.tooltipTarget.TradeRoadIndexes = null;
					return;
				case AdministrativeCenterPinItemType.None:
				case AdministrativeCenterPinItemType.Count:
					Diagnostics.LogError(this.ItemType.GetType().Name + " value: '" + this.ItemType.ToString() + "' should not be bound to a " + base.GetType().Name + ".");
					return;
			}
			// Reached only by values the switch does not list, since every listed case returns.
			Diagnostics.LogError(this.ItemType.GetType().Name + " value: '" + this.ItemType.ToString() + "' is not handled. Please handle it!");
		}

		/// <summary>
		/// Writes the bounds into the cached width item, then drives the animator. Instant jumps to
		/// ratio 1 when expanding and 0 when collapsing. Otherwise IsReversed sets the direction,
		/// and only an idle animator is reset to its start (0 to expand, 1 to collapse) and played.
		/// A running animator keeps its position and continues with the new bounds and direction.
		/// </summary>
		private void PlayWidthAnimator(bool expand, float minWidth, float maxWidth, bool instant = false)
		{
			this.widthAnimationItem.Min = minWidth;
			this.widthAnimationItem.Max = maxWidth;
			if (instant)
			{
				this.labelWidthAnimator.ResetAtRatio(expand ? 1f : 0f, true);
				return;
			}
			this.labelWidthAnimator.IsReversed = !expand;
			if (!this.labelWidthAnimator.InProgress)
			{
				this.labelWidthAnimator.ResetAtRatio(expand ? 0f : 1f, true);
				this.labelWidthAnimator.Play();
			}
		}

		/// <summary>
		/// Radius applied by SetAsFirst and SetAsLast to the rounded ends.
		/// </summary>
		[SerializeField]
		private float backgroundCornerRadius = 6f;

		[SerializeField]
		private global::Cyrotor.UI.Renderers.UISquircleImage background;

		[SerializeField]
		private global::Cyrotor.UI.Renderers.UIImage picto;

		[SerializeField]
		private global::Cyrotor.UI.Renderers.UILabel valueLabel;

		[SerializeField]
		private global::Cyrotor.UI.Interactables.UITooltip tooltip;

		[SerializeField]
		[Header("Animations")]
		private global::Cyrotor.UI.Animations.Scene.UIAnimatorComponent labelWidthAnimator;

		/// <summary>
		/// Width item of labelWidthAnimator; found in Load and null after Unload.
		/// </summary>
		private global::Cyrotor.UI.Animations.IUIAnimationItem<float> widthAnimationItem;

		/// <summary>
		/// One instance per entry, reused across Bind and Unbind and cleared rather than replaced.
		/// </summary>
		private AdministrativeCenterPin_DetailsItem.DetailItemTooltipTarget tooltipTarget = new AdministrativeCenterPin_DetailsItem.DetailItemTooltipTarget();

		/// <summary>
		/// Holds the tooltip data: the title and description set in Bind plus the index fields set
		/// in RefreshTooltipTarget. Explicit interface getters expose the public fields to the
		/// tooltip.
		/// </summary>
		public class DetailItemTooltipTarget : TitleAndDescription, Cyrotor.Mercury.UI.Tooltips.IReligionIndexProvider, ITerritoryIndexProvider, ITradeRoadsProvider
		{
			int Cyrotor.Mercury.UI.Tooltips.IReligionIndexProvider.ReligionIndex
			{
				get
				{
					return this.ReligionIndex;
				}
			}

			int ITerritoryIndexProvider.TerritoryIndex
			{
				get
				{
					return this.TerritoryIndex;
				}
			}

			int[] ITradeRoadsProvider.TradeRoadIndexes
			{
				get
				{
					return this.TradeRoadIndexes;
				}
			}

			int ITradeRoadsProvider.TradeRoadCount
			{
				get
				{
					return this.TradeRoadCount;
				}
			}

			/// <summary>
			/// Resets the fields to their initializer values, so a cleared target matches a new
			/// one.
			/// </summary>
			public override void Clear()
			{
				base.Clear();
				this.ReligionIndex = -1;
				this.TerritoryIndex = -1;
				this.TradeRoadIndexes = null;
				this.TradeRoadCount = 0;
			}

			public int ReligionIndex = -1;

			public int TerritoryIndex = -1;

			public int[] TradeRoadIndexes;

			public int TradeRoadCount;
		}
	}
}
