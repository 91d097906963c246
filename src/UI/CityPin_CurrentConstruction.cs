/*
 * Shows what a city is building on its pin. It displays the item's portrait, remaining turns and
 * tooltip, or a picto and message explaining why nothing is being built. Bind sets this state
 * instantly. Refresh compares the constructible name and no-construction reason with the last ones
 * seen, and only a change triggers an animated rebind. The flip animator rests at its beginning
 * for the empty state and at its end for a construction. Unbind clears the tooltip target and
 * cached values so the next Bind starts fresh.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.UI.Windows;
namespace Cyrotor.Mercury.UI
{
	public class CityPin_CurrentConstruction : UIShowable
	{
		[SerializeField]
		private ConstructibleItemPortrait currentConstructionPortrait;

		[SerializeField]
		private global::Cyrotor.UI.UITransform repeatableProjectGroup;

		[SerializeField]
		private global::Cyrotor.UI.Renderers.UILabel currentConstructionTurnsLabel;

		[SerializeField]
		private global::Cyrotor.UI.Animations.Scene.UIAnimatorComponent currentConstructionBasculeAnimator;

		[SerializeField]
		private global::Cyrotor.UI.Interactables.UITooltip currentConstructionTooltip;

		[SerializeField]
		private global::Cyrotor.UI.Renderers.UIAbstractImage noConstructionPicto;

		private ConstructibleItemTooltipTarget constructibleTooltipTarget = new ConstructibleItemTooltipTarget();

		/// <summary>
		/// This and lastNoConstructionReason hold what Bind or Refresh saw last and are used only
		/// for change detection. Unbind resets both.
		/// </summary>
		private StaticString lastCurrentConstructibleName = StaticString.Empty;

		[NonSerialized]
		private UINoConstructionReason lastNoConstructionReason;

		/// <summary>
		/// Shown only when the ConstructionVisible bit is set. The result tells the caller whether
		/// to call Refresh.
		/// </summary>
		public bool RefreshVisibility(CityPinsConfig.Flags flags)
		{
			bool visible = (flags & CityPinsConfig.Flags.ConstructionVisible) != 0;
			UpdateVisibility(visible);
			return visible;
		}

		public void Bind(ref SettlementInfo settlementInfo)
		{
			ref ConstructionInfo currentConstructionInfo = ref settlementInfo.CurrentConstructionInfo;
			UINoConstructionReason noConstructionReason = GetNoConstructionReason(ref settlementInfo);
			Rebind(ref settlementInfo, ref currentConstructionInfo, noConstructionReason, instant: true);
			lastCurrentConstructibleName = currentConstructionInfo.ConstructibleDefinitionName;
			lastNoConstructionReason = noConstructionReason;
		}

		public void Refresh(ref SettlementInfo settlementInfo)
		{
			ref ConstructionInfo currentConstructionInfo = ref settlementInfo.CurrentConstructionInfo;
			StaticString constructibleDefinitionName = currentConstructionInfo.ConstructibleDefinitionName;
			UINoConstructionReason noConstructionReason = GetNoConstructionReason(ref settlementInfo);
			// For example, going from an empty name to a new item rebinds with animation. The same
			// non-empty item only updates turns and tooltip, and an unchanged empty state does
			// nothing.
			if (lastCurrentConstructibleName != constructibleDefinitionName || lastNoConstructionReason != noConstructionReason)
			{
				Rebind(ref settlementInfo, ref currentConstructionInfo, noConstructionReason, instant: false);
			}
			else if (!StaticString.IsNullOrEmpty(constructibleDefinitionName))
			{
				RefreshConstruction(ref currentConstructionInfo);
			}
			lastCurrentConstructibleName = constructibleDefinitionName;
			lastNoConstructionReason = noConstructionReason;
		}

		public void Unbind()
		{
			currentConstructionTooltip.Unbind();
			constructibleTooltipTarget.Clear();
			lastCurrentConstructibleName = StaticString.Empty;
			lastNoConstructionReason = UINoConstructionReason.None;
		}

		private void Rebind(ref SettlementInfo settlementInfo, ref ConstructionInfo constructionInfo, UINoConstructionReason noConstructionReason, bool instant)
		{
			// An empty or null constructible name means nothing is being built, so the reason is
			// displayed instead.
			if (StaticString.IsNullOrEmpty(constructionInfo.ConstructibleDefinitionName))
			{
				RebindEmptyConstruction(noConstructionReason, instant);
			}
			else
			{
				RebindConstruction(ref constructionInfo, instant);
			}
		}

		private void RebindEmptyConstruction(UINoConstructionReason noConstructionReason, bool instant)
		{
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(noConstructionReason);
			// A missing mapper falls back to a white picto and to an error text naming the enum
			// value.
			noConstructionPicto.Texture = enumUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
			currentConstructionTooltip.Message = enumUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for " + typeof(UINoConstructionReason).Name + " value: '" + noConstructionReason.ToString() + "'.");
			if (instant)
			{
				currentConstructionBasculeAnimator.ResetToBeginning();
				return;
			}
			// Starts at the midpoint and plays reversed toward the beginning. RebindConstruction
			// plays forward from the same midpoint toward the end.
			currentConstructionBasculeAnimator.IsReversed = true;
			currentConstructionBasculeAnimator.ResetAtRatio(0.5f);
			currentConstructionBasculeAnimator.Play();
		}

		private void RebindConstruction(ref ConstructionInfo constructionInfo, bool instant)
		{
			StaticString constructibleDefinitionName = constructionInfo.ConstructibleDefinitionName;
			currentConstructionPortrait.ConstructibleTexture = Utils.DataUtils.GetUIMapper(constructibleDefinitionName)?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.None;
			// The repeatable marker shows only when the resolved definition is a
			// RepeatableDefinition.
			repeatableProjectGroup.VisibleSelf = Utils.GameUtils.GetConstructibleDefinition(constructibleDefinitionName) is RepeatableDefinition;
			// Bound once per rebind. The target's content is then filled by RefreshConstruction on
			// every refresh.
			currentConstructionTooltip.Bind(TooltipUtils.Constructible, constructibleTooltipTarget);
			RefreshConstruction(ref constructionInfo);
			if (instant)
			{
				currentConstructionBasculeAnimator.ResetToEnd();
				return;
			}
			currentConstructionBasculeAnimator.IsReversed = false;
			currentConstructionBasculeAnimator.ResetAtRatio(0.5f);
			currentConstructionBasculeAnimator.Play();
		}

		private void RefreshConstruction(ref ConstructionInfo constructionInfo)
		{
			// Remaining turns come from the construction info with incomeNotWaving false.
			// OnContentChanged lets the tooltip pick up the refreshed target.
			currentConstructionTurnsLabel.Text = Utils.FormatUtils.FormatDuration(Utils.GameUtils.Settlement.GetProgressRemainingTurns(ref constructionInfo, incomeNotWaving: false), withIcon: true);
			constructibleTooltipTarget.Refresh(ref constructionInfo);
			currentConstructionTooltip.OnContentChanged();
		}

		/// <summary>
		/// Computed even while something is being built, so a change of NoMoreQueuableProject
		/// during a construction also makes Refresh rebind.
		/// </summary>
		private UINoConstructionReason GetNoConstructionReason(ref SettlementInfo settlementInfo)
		{
			if ((settlementInfo.CityFlags & SettlementInfo.Flags.NoMoreQueuableProject) != 0)
			{
				return UINoConstructionReason.NothingToQueue;
			}
			return UINoConstructionReason.NothingScheduled;
		}
	}
}
