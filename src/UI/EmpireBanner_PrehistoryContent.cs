/*
 * Builds the prehistory banner content: a pooled row of era-star items, one per entry of the
 * empire's era-star info, and an objective strip of star images sized to the width left beside the
 * objective title. Refresh rebinds the pool to the current data, handles item visibility and
 * sibling order, then works out how many objective stars fit and passes the goal and progress to
 * RefreshEraGoals. Each item shows its score against the next threshold and, once it is reached,
 * highlights and plays an effect. The item tooltip is built from the star's description, its fame
 * reward and, for Neolithic stars, a research bonus. Load sets up the pool, and PostLoad reserves
 * two items in it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;

#pragma warning disable CS0649

namespace Cyrotor.Mercury.UI
{
	public class EmpireBanner_PrehistoryContent : UIComponent
	{
		public void PostLoad(IEmpireBanner empireBanner)
		{
			this.empireBanner = empireBanner;
			this.eraStarItemsPool.DoReserveItems(2);
		}

		public void PreUnload()
		{
			this.empireBanner = null;
		}

		public void Refresh(bool noFx = false)
		{
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			ref readonly ArrayWithFrame<EraStarInfo> eraStarInfo = ref empireInfo.EraStarInfo;
			// The pool, the live item list and the era-star data go to the shared refresh, and
			// count is read from the list after that call.
			BindingUtils.EraStars.Refresh<EmpireBanner_PrehistoryEraStarItem>(ref this.eraStarItemsPool, this.currentEraStarItems, eraStarInfo.Data);
			int count = this.currentEraStarItems.Count;
			int index;
			// Spacing does not change inside this loop, so with negative table spacing every item
			// is hidden, and otherwise none is.
			for (index = count - 1; index >= 0; index--)
			{
				if (this.eraStarItemsTable.Spacing >= 0f)
				{
					break;
				}
				this.currentEraStarItems[index].UITransform.VisibleSelf = false;
			}
			// Matches sibling order to list order for the leading run of visible items, stopping
			// at the first hidden one.
			for (int i = 0; i < count; i++)
			{
				EmpireBanner_PrehistoryEraStarItem item = this.currentEraStarItems[i];
				if (!item.UITransform.VisibleSelf)
				{
					break;
				}
				item.transform.SetSiblingIndex(i);
			}
			int commitCount = 0;
			// The free width is the width of the title's parent minus the title text including its
			// margins.
			float availableWidth = this.objectiveTitle.UITransform.Parent.Width - this.objectiveTitle.TextWidthWithMargins;
			float spacing = this.objectiveEraStarsTable.Spacing;
			float margin = this.objectiveEraStarsTable.Margin;
			float width = this.objectiveEraStarSample.UITransform.Width;
			// This is the number of stars that fit in the free width: n stars need 2·margin +
			// n·width + (n−1)·spacing. For example, free width 100, margin 5, spacing 2 and width
			// 10 give floor(92/12) = 7.
			commitCount = Mathf.FloorToInt((availableWidth - 2f * margin + spacing) / (width + spacing));
			// Clamped at zero so that a title wider than its parent gives no stars instead of a
			// negative count.
			commitCount = Mathf.Max(commitCount, 0);
			Utils.GameUtils.EraStars.RefreshEraGoals(this.objectiveEraStarsTable.UITransform, this.objectiveFallbackLabel.UITransform, this.objectiveFallbackLabel, this.allObjectiveEraStars, this.objectiveEraStarSample, commitCount, (int)empireInfo.EraStarsRequirement, (int)empireInfo.EraStarsCount);
			if (!noFx)
			{
				PresentationUtils.EraStars.RefreshEraStarGainedFx(this.allObjectiveEraStars, (int)this.empireBanner.CurrentNumberOfGainedEraStars, (int)empireInfo.EraStarsCount);
			}
		}

		public void Clear()
		{
			BindingUtils.EraStars.Clear<EmpireBanner_PrehistoryEraStarItem>(ref this.eraStarItemsPool, this.currentEraStarItems, 0);
		}

		protected override void Load()
		{
			this.eraStarItemsTable.LoadIfNecessary();
			this.eraStarItemSample.LoadIfNecessary();
			base.Load();
			// Each item the pool creates goes through LoadEraStarItem, which keeps it hidden until
			// Bind shows it.
			this.eraStarItemsPool.Load(this.eraStarItemsTable, this.eraStarItemSample, new Action<EmpireBanner_PrehistoryEraStarItem>(EmpireBanner_PrehistoryContent.LoadEraStarItem), null);
		}

		protected override void Unload()
		{
			// The pool is unloaded before the base unload, which is the reverse of the order in
			// Load.
			this.eraStarItemsPool.Unload();
			base.Unload();
		}

		private static void LoadEraStarItem(EmpireBanner_PrehistoryEraStarItem item)
		{
			item.UITransform.VisibleSelf = false;
		}

		[Header("Era Stars")]
		[SerializeField]
		private UITable1D eraStarItemsTable;

		[SerializeField]
		private EmpireBanner_PrehistoryEraStarItem eraStarItemSample;

		private Pool<EmpireBanner_PrehistoryEraStarItem> eraStarItemsPool;

		[Header("Objective")]
		[SerializeField]
		private UILabel objectiveTitle;

		[SerializeField]
		private UIImage objectiveEraStarSample;

		[SerializeField]
		private UITable1D objectiveEraStarsTable;

		[SerializeField]
		private UILabel objectiveFallbackLabel;

		private List<EmpireBanner_PrehistoryEraStarItem> currentEraStarItems = new List<EmpireBanner_PrehistoryEraStarItem>();

		private List<UIImage> allObjectiveEraStars = new List<UIImage>();

		private IEmpireBanner empireBanner;
	}

	/// <summary>
	/// One entry in the prehistory era-star row. Bind sets the icon, tooltip title and debug name
	/// from the info and then calls Refresh. Unbind hides the item, unbinds the tooltip, stops its
	/// effect, and clears the name and mapper.
	/// </summary>
	public class EmpireBanner_PrehistoryEraStarItem : UIComponent, IEraStarItem
	{
		public StaticString EraStarDefinitionName
		{
			get
			{
				return this.eraStarDefinitionName;
			}
		}

		public void Bind(ref EraStarInfo eraStarInfo)
		{
			this.eraStarDefinitionName = eraStarInfo.EraStarDefinitionName;
			this.eraStarUiMapper = Utils.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
			// Without a UI mapper for the name, the picto falls back to no texture and the tooltip
			// title falls back to the raw definition name.
			this.picto.Texture = this.eraStarUiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			this.tooltipTarget.Title = this.eraStarUiMapper?.Title ?? eraStarInfo.EraStarDefinitionName.ToString();
			this.tooltipTarget.DebugInfo = eraStarInfo.EraStarDefinitionName.ToString();
			this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
			this.Refresh(ref eraStarInfo);
			// The item is shown last, after its score and tooltip text are filled.
			this.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.tooltip.Unbind(true);
			// The started flag is passed by ref so that it stays in step with the effect for the
			// next Refresh.
			FXUtils.StopFX(this.completedEraStarFxRenderer, ref this.isCompletedEraStarFxStarted);
			this.eraStarDefinitionName = StaticString.Empty;
			this.eraStarUiMapper = null;
		}

		public void Refresh(ref EraStarInfo eraStarInfo)
		{
			// The score is shown over the next threshold, for example 12/20, and the star counts
			// as completed once the score reaches that threshold.
			FixedPoint nextThreshold = Utils.GameUtils.EraStars.FindNextThreshold(ref eraStarInfo);
			string score = Utils.TextUtils.FormatTextVariable(eraStarInfo.Score.Format());
			this.scoreLabel.Text = Utils.FormatUtils.FormatRatio(score, nextThreshold.Format());
			bool isCompleted = eraStarInfo.Score >= nextThreshold;
			// Tags are cleared, then Highlighted is added back only when completed, then applied,
			// so an item that is not completed loses the highlight on this refresh.
			this.additionalTagListeners.ClearTags(false, false);
			if (isCompleted)
			{
				this.additionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false, false);
			}
			FXUtils.StartOrStopFX(this.completedEraStarFxRenderer, isCompleted, ref this.isCompletedEraStarFxStarted);
			this.additionalTagListeners.ApplyTags(false);
			// The shared StringBuilder is cleared before use and again after ToString, so other
			// users find it empty.
			Utils.GameUtils.StringBuilder.Clear();
			Utils.GameUtils.EraStars.LocalizeDescription(ref eraStarInfo, Utils.GameUtils.StringBuilder);
			Utils.GameUtils.StringBuilder.AppendLine();
			Utils.GameUtils.EraStars.LocalizeFameReward(ref eraStarInfo, Utils.GameUtils.StringBuilder, false);
			// Neolithic stars add a research-bonus line only while the current empire's research
			// stock is above zero.
			if (eraStarInfo.GameplayOrientation == GameplayOrientation.Neolithic)
			{
				ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
				if (currentEmpireInfo.ResearchStock > FixedPoint.Zero)
				{
					Utils.GameUtils.StringBuilder.AppendInNewLine(Utils.TextUtils.StartLocalize("%NeolithicResearchBonusTooltip").AddParam(Utils.FormatUtils.FormatAmount(currentEmpireInfo.ResearchStock, true, Rounding.OneFiFth, false, 0, false), true).Translate(null), "\n");
				}
			}
			this.tooltipTarget.Description = Utils.GameUtils.StringBuilder.ToString();
			Utils.GameUtils.StringBuilder.Clear();
		}

		protected override void Load()
		{
			this.debugButton.LoadIfNecessary();
			base.Load();
			this.debugButton.LeftClick += this.DebugButton_LeftClick;
			this.additionalTagListeners.Reload();
		}

		protected override void Unload()
		{
			this.additionalTagListeners.Unload();
			this.debugButton.LeftClick -= this.DebugButton_LeftClick;
			base.Unload();
		}

		private void DebugButton_LeftClick(IUIButton source)
		{
			if (GodMode.Enabled)
			{
				// Forces a score gain for this star's definition only, and only in god mode.
				Utils.GameUtils.EraStars.SendForceGainEraStarScoreOrder(this.eraStarDefinitionName);
			}
		}

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIFxRenderer completedEraStarFxRenderer;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UIButton debugButton;

		[SerializeField]
		private UILabel scoreLabel;

		[SerializeField]
		private StyleAdditionalTagListeners additionalTagListeners;

		private UIMapper eraStarUiMapper;

		private bool isCompletedEraStarFxStarted;

		private TitleAndDescription tooltipTarget = new TitleAndDescription();

		private StaticString eraStarDefinitionName = StaticString.Empty;
	}
}
