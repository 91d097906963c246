/*
 * Shows one diplomatic badge as an icon, a background, three level blips and an optional
 * countdown. Bind sets the icon, title and base description from the badge's enum UI mapper.
 * Refresh then styles the background and blips from the level, shows the countdown when the time
 * out is short, and adds a level paragraph to the tooltip text. Unbind puts the styles back to the
 * level-0 tags and marks the item unbound. The tooltip reads the nested BadgeTooltipTarget, which
 * Load binds once, so later description changes show through it.
 */
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticScreen_BadgeItem : UIComponent
	{
		[SerializeField]
		private UIImage background;
		[SerializeField]
		private UIImage picto;
		[SerializeField]
		private UITooltip tooltip;
		[Header("Blips")]
		[SerializeField]
		private UIImage blipLevel1;
		[SerializeField]
		private UIImage blipLevel2;
		[SerializeField]
		private UIImage blipLevel3;
		/// <summary>
		/// Built in Load in level order (blipLevel1 first) so blip i stands for level i+1. It is
		/// set to null in Unload.
		/// </summary>
		private UIImage[] blips;
		[Header("Time out")]
		[SerializeField]
		private UITransform timeOutGroup;
		[SerializeField]
		private UILabel timeOutLabel;
		public UITooltip Tooltip
		{
			get
			{
				return this.tooltip;
			}
		}
		/// <summary>
		/// Exposed so the owning group can write a placeholder title and description when neither
		/// badge of a pair is shown.
		/// </summary>
		public DiplomaticScreen_BadgeItem.BadgeTooltipTarget TooltipTarget
		{
			get
			{
				return this.tooltipTarget;
			}
		}
		/// <summary>
		/// Without a mapper the icon falls back to UITexture.None, the title to null and the
		/// description to "Missing UIMapper". DebugInfo always carries the enum name.
		/// </summary>
		public void Bind(DiplomaticBadge diplomaticBadge)
		{
			this.DiplomaticBadge = diplomaticBadge;
			UIMapper badgeUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticBadge);
			this.picto.Texture = ((badgeUiMapper != null) ? badgeUiMapper.GetImage(DataUtils.ImageSize.Picto) : UITexture.None);
			// Hides the icon when no texture is defined, for example when the mapper is missing.
			this.picto.UITransform.VisibleSelf = this.picto.TextureRef.IsDefined;
			this.tooltipTarget.Title = ((badgeUiMapper != null) ? badgeUiMapper.Title : null);
			this.tooltipTarget.DebugInfo = diplomaticBadge.ToString();
			// Stored as the base text. Every RefreshDescription overload starts from it and adds a
			// level or placeholder paragraph.
			this.tooltipTarget.SetBaseDescription((badgeUiMapper != null) ? Utils.TextUtils.Localize(badgeUiMapper.Description, false) : "Missing UIMapper");
		}
		/// <summary>
		/// Level-0 tags are the neutral style that Refresh also uses for unlit blips. Setting
		/// DiplomaticBadge to Count marks the item unbound, so the group's next badge comparison
		/// fails and it binds again.
		/// </summary>
		public void Unbind()
		{
			StaticString[] neutralTags = Utils.GameUtils.Diplomacy.BadgeStyleTagsPerLevel[0];
			this.background.StyleController.SetAdditionalTags(neutralTags, false);
			int blipCount = this.blips.Length;
			int blipIndex = 0;
			while (blipCount > blipIndex)
			{
				this.blips[blipIndex].StyleController.SetAdditionalTags(neutralTags, false);
				blipIndex++;
			}
			this.timeOutGroup.VisibleSelf = false;
			this.DiplomaticBadge = DiplomaticBadge.Count;
			this.picto.UITransform.VisibleSelf = false;
			if (this.timeOutGroup != null)
			{
				this.timeOutGroup.VisibleSelf = false;
			}
		}
		public void Refresh(int level, int timeOut)
		{
			// Keeps level a valid index into the per-level tag table, so a level past the table's
			// last entry uses the highest style.
			level = UnityEngine.Mathf.Clamp(level, 0, Utils.GameUtils.Diplomacy.BadgeStyleTagsPerLevel.Length - 1);
			StaticString[] levelTags = Utils.GameUtils.Diplomacy.BadgeStyleTagsPerLevel[level];
			StaticString[] neutralTags = Utils.GameUtils.Diplomacy.BadgeStyleTagsPerLevel[0];
			this.background.StyleController.SetAdditionalTags(levelTags, false);
			int blipCount = this.blips.Length;
			int blipIndex = 0;
			while (blipCount > blipIndex)
			{
				// A blip is lit when its index is below the level. With level 2, blips 0 and 1
				// take the level-2 tags and blip 2 stays neutral.
				this.blips[blipIndex].StyleController.SetAdditionalTags((level > blipIndex) ? levelTags : neutralTags, false);
				blipIndex++;
			}
			// A negative time out means there is no countdown. With the threshold at 5, a time out
			// of 3 shows the group, while 5 or -1 hide it.
			this.timeOutGroup.VisibleSelf = (timeOut >= 0 && timeOut < DiplomaticScreen_BadgeItem.TimeOutThreshold);
			if (this.timeOutGroup.VisibleSelf)
			{
				// Places the countdown under the blip of the current level, for example under
				// blips[1] at level 2.
				this.timeOutGroup.X = this.blips[level - 1].UITransform.X;
				this.timeOutLabel.Text = Utils.FormatUtils.FormatDuration(timeOut, true);
				Cyrotor.UI.Interactables.UITooltip tooltip = this.timeOutGroup.GetTooltip();
				if (tooltip != null)
				{
					tooltip.Message = Utils.TextUtils.Localize("%DiplomaticBadgeTimeOutImminentDescription", (float)timeOut, true);
				}
			}
			// Picks the tooltip overload that also states the remaining time out, or the
			// level-only one when there is none.
			if (timeOut >= 0)
			{
				this.tooltipTarget.RefreshDescription(level, timeOut);
				return;
			}
			this.tooltipTarget.RefreshDescription(level);
		}
		protected override void Load()
		{
			base.Load();
			this.blips = new UIImage[]
			{
				this.blipLevel1,
				this.blipLevel2,
				this.blipLevel3
			};
			// Bound once to the same target instance, so later Title and Description writes are
			// read from it without binding again.
			this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
		}
		protected override void Unload()
		{
			this.tooltip.Unbind(true);
			this.blips = null;
			base.Unload();
		}
		private DiplomaticScreen_BadgeItem.BadgeTooltipTarget tooltipTarget = new DiplomaticScreen_BadgeItem.BadgeTooltipTarget();
		/// <summary>
		/// Count is the unbound marker, used both as the starting value and after Unbind.
		/// </summary>
		public DiplomaticBadge DiplomaticBadge { get; private set; } = DiplomaticBadge.Count;
		private static readonly int TimeOutThreshold = 5;
		/// <summary>
		/// Gives the tooltip a title, debug text and a description made of the base text, a blank
		/// line, and one localized paragraph picked by the RefreshDescription overload.
		/// </summary>
		public class BadgeTooltipTarget : ITitleProvider, IDescriptionProvider, IDebugInfoProvider
		{
			public string Title { get; set; }
			public string Description
			{
				get
				{
					return this.description;
				}
			}
			public string DebugInfo { get; set; }
			public void SetBaseDescription(string description)
			{
				this.baseDescription = description;
				this.description = description;
			}
			public void RefreshDescription(int level, int timeout)
			{
				// The builder is static and shared by every target, so each overload reads
				// ToString before Clear. This leaves it empty for the next call.
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.AppendLine(this.baseDescription);
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.AppendLine();
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.Append(Utils.TextUtils.Localize("%DiplomaticBadgeLevelTimeOutDescription", level.ToString(), timeout.ToString(), true, true));
				this.description = DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.ToString();
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.Clear();
			}
			public void RefreshDescription(int level)
			{
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.AppendLine(this.baseDescription);
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.AppendLine();
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.Append(Utils.TextUtils.Localize("%DiplomaticBadgeLevelDescription", (float)level, true));
				this.description = DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.ToString();
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.Clear();
			}
			/// <summary>
			/// Builds the placeholder text naming both badges of a pair. It uses each badge's
			/// localized mapper title, or the enum name when there is no mapper.
			/// </summary>
			public void RefreshDescription(DiplomaticBadge diplomaticBadge1, DiplomaticBadge diplomaticBadge2)
			{
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.AppendLine(this.baseDescription);
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.AppendLine();
				UIMapper firstUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticBadge1);
				UIMapper secondUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticBadge2);
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.Append(Utils.TextUtils.Localize("%DiplomaticBadgeNoBadgeDescription", (firstUIMapper != null) ? Utils.TextUtils.Localize(firstUIMapper.Title, false) : diplomaticBadge1.ToString(), (secondUIMapper != null) ? Utils.TextUtils.Localize(secondUIMapper.Title, false) : diplomaticBadge2.ToString(), false, false));
				this.description = DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.ToString();
				DiplomaticScreen_BadgeItem.BadgeTooltipTarget.stringBuilder.Clear();
			}
			private string baseDescription = string.Empty;
			private string description = string.Empty;
			private static StringBuilder stringBuilder = new StringBuilder();
		}
	}
}
