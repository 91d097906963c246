/*
 * Shows the current era as a Roman numeral on the banner. While a later era can still be reached
 * and era transitions are enabled, it fills a star table with the era-star goal and progress;
 * otherwise it hides the stars and medal and shows the turns left in the last era. PostLoad stores
 * the banner and reserves star slots before Refresh is used, and PreUnload drops the banner.
 * Refresh reads the current empire info on each call, so it can be run again whenever the snapshot
 * changes. A debug button forces an era-star gain when god mode is on.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0649

namespace Cyrotor.Mercury.UI
{
	public class EmpireBanner_Content : UIComponent
	{
		public void PostLoad(IEmpireBanner empireBanner)
		{
			this.empireBanner = empireBanner;
			// Reserves seven children in the star table, based on the star sample's transform,
			// before the first refresh fills it.
			this.eraStarsTable.UITransform.ReserveChildren(7, this.eraStarSample.transform, "Item");
		}

		public void PreUnload()
		{
			this.empireBanner = null;
		}

		public void Refresh(bool noFx = false)
		{
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			int eraIndex = Utils.GameUtils.GetEraIndex(empireInfo.EraDefinitionName);
			this.eraNumberLabel.Text = Utils.FormatUtils.ToRoman(eraIndex);
			// Stars only apply when there is a next era to reach: on the ending era index, or when
			// the scenario disables era transitions, the last-era label is shown instead.
			bool hasNextEra = eraIndex != Snapshots.GameSnapshot.PresentationData.EndingEraIndex && ScenarioUtils.IsEraTransitionEnabled;
			if (hasNextEra)
			{
				this.ShowEraStars(eraIndex, noFx);
			}
			else
			{
				this.ShowRemainingTurns();
			}
			this.eraMedalGroup.VisibleSelf = hasNextEra;
			// The &= keeps whatever visibility ShowEraStars left on the table and fallback when
			// hasNextEra is true, and forces both off in the last era.
			this.eraStarsTable.UITransform.VisibleSelf &= hasNextEra;
			this.fallbackTransform.VisibleSelf &= hasNextEra;
			this.lastEraLabel.UITransform.VisibleSelf = !hasNextEra;
		}

		protected override void Load()
		{
			// The button is loaded before the base load, and its click handler is attached
			// afterwards; Unload detaches the handler before the base unload.
			this.debugButton.LoadIfNecessary();
			base.Load();
			this.debugButton.LeftClick += this.DebugButton_LeftClick;
		}

		protected override void Unload()
		{
			this.debugButton.LeftClick -= this.DebugButton_LeftClick;
			base.Unload();
		}

		private void ShowEraStars(int eraIndex, bool noFx = false)
		{
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			// The table takes two stars per fixed line; for example, 3 fixed lines give a commit
			// count of 6, which is passed on with the required and earned star counts.
			int commitCount = this.eraStarsTable.FixedLinesCount * 2;
			Utils.GameUtils.EraStars.RefreshEraGoals(this.eraStarsTable.UITransform, this.fallbackTransform, this.fallbackLabel, this.allEraStars, this.eraStarSample, commitCount, (int)empireInfo.EraStarsRequirement, (int)empireInfo.EraStarsCount);
			if (!noFx)
			{
				// The gained-star effect compares the banner's running count of gained stars with
				// the empire's current count; noFx skips it for refreshes that should not animate.
				PresentationUtils.EraStars.RefreshEraStarGainedFx(this.allEraStars, (int)this.empireBanner.CurrentNumberOfGainedEraStars, (int)empireInfo.EraStarsCount);
			}
		}

		private void ShowRemainingTurns()
		{
			int turnLimit;
			// The result is the turn limit minus the current turn, so a limit of 300 at turn 280
			// gives 20; without a scenario turn limit it is -1, and FormatDuration receives that
			// value.
			int remainingTurns = ScenarioUtils.TryGetScenarioTurnLimit(out turnLimit) ? (turnLimit - Snapshots.GameSnapshot.PresentationData.CurrentTurn) : -1;
			this.lastEraLabel.Text = Utils.TextUtils.Localize("%EmpireBannerLastEraFormat", Utils.FormatUtils.FormatDuration(remainingTurns, false), false);
			this.tooltip.Message = Utils.TextUtils.Localize("%EmpireBannerLastEraDescription", false);
		}

		private void DebugButton_LeftClick(IUIButton source)
		{
			if (GodMode.Enabled)
			{
				Utils.GameUtils.EraStars.SendForceGainEraStarScoreOrder();
			}
		}

		[Header("Era Medal")]
		[SerializeField]
		private UITransform eraMedalGroup;

		[SerializeField]
		private UILabel eraNumberLabel;

		[Header("Era Stars")]
		[SerializeField]
		private UIImage eraStarSample;

		[SerializeField]
		private UITable2D eraStarsTable;

		[Header("Era Stars - Fallback")]
		[SerializeField]
		private UITransform fallbackTransform;

		[SerializeField]
		private UILabel fallbackLabel;

		[Header("Era Stars - Last Era")]
		[SerializeField]
		private UILabel lastEraLabel;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UIButton debugButton;

		private List<UIImage> allEraStars = new List<UIImage>();

		private IEmpireBanner empireBanner;
	}
}
