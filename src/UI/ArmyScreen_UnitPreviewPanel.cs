/*
 * Shows the army's food growth toward its next unit. A gauge and labels show the growth stock
 * against the growth limit, the title names the leader unit, and the tooltip adds the current
 * era-star threshold. Refresh sets values directly, while SpecificUpdate runs a small animation
 * state machine each frame: a delayed step, then a fill to the current percent, or a fill to full
 * with the full animation, a drain to zero, and a refill. Whenever the state enters or leaves None
 * or ProgressReset, refreshFrozen flips, and RefreshFrozenChanged reports it only while the panel
 * is shown.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ArmyScreen_UnitPreviewPanel : UIPanel
	{
		/// <summary>
		/// Every state except None and ProgressReset freezes refresh (see
		/// OnCurrentAnimationStateChanged).
		/// </summary>
		private enum ProgressAnimationState
		{
			None,
			InitialDelay,
			InitialDelayWithNewUnit,
			Progress,
			NewUnit,
			ProgressReset
		}

		[SerializeField]
		[Header("Statics")]
		private UILabel titleLabel;

		[SerializeField]
		private UIImage picto;

		[Header("Progress & Animations")]
		[SerializeField]
		private UILabel[] progressLabels;

		[SerializeField]
		private UIMaterialModifier progressMaterialModifier;

		/// <summary>
		/// Fades the progress labels in by driving the material modifier's alpha.
		/// </summary>
		[SerializeField]
		private FuzzyFloatAnimator progressLabelAlphaAnimator = new FuzzyFloatAnimator();

		[SerializeField]
		private UILabel thresholdLabel;

		[SerializeField]
		private LinearGauge progressGauge;

		[SerializeField]
		private FuzzyFloatAnimator progressAnimator = new FuzzyFloatAnimator();

		[SerializeField]
		private UIAnimationComponent fullAnimation;

		[SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// Used for fills toward the current percent or toward full; progressResetSpeed is used
		/// only for the drain to zero after the full animation.
		/// </summary>
		[SerializeField]
		private float progressSpeed = 0.3f;

		[SerializeField]
		private float progressResetSpeed = 1f;

		[NonSerialized]
		private TitleAndDescription tooltipTarget = new TitleAndDescription();

		/// <summary>
		/// A negative value means no countdown is running, so SpecificUpdate skips the decrement.
		/// </summary>
		private float timeUntilNextProgress = -1f;

		/// <summary>
		/// The -1 sentinels are restored on hide, and Refresh records the last shown percent and
		/// unit count here.
		/// </summary>
		private float lastProgressValue = -1f;

		private int lastUnitCount = -1;

		private bool refreshFrozen;

		private ProgressAnimationState currentAnimationState = ProgressAnimationState.None;

		/// <summary>
		/// The same era star gives both the picto image and the threshold that RefreshTooltip looks
		/// up.
		/// </summary>
		private static readonly StaticString EraStarPrehistoricMilitary = new StaticString("Fame_EraStar_Prehistoric_Growth");

		public bool RefreshFrozen => refreshFrozen;

		public event Action<bool> RefreshFrozenChanged;

		/// <summary>
		/// Sub-components load before base.Load. The animators are then bound to the gauge's main
		/// value and the labels' alpha. The ActiveChanged subscription is removed again in Unload.
		/// </summary>
		protected override void Load()
		{
			progressGauge.LoadIfNecessary();
			progressMaterialModifier.LoadIfNecessary();
			fullAnimation.LoadIfNecessary();
			base.Load();
			progressAnimator.Load(() => progressGauge.MainValue, delegate(float x)
			{
				progressGauge.MainValue = x;
			});
			progressLabelAlphaAnimator.Load(() => progressMaterialModifier.GetAlpha(), delegate(float a)
			{
				progressMaterialModifier.SetAlpha(a);
			});
			fullAnimation.Controller.ActiveChanged += FullAnimation_ActiveChanged;
		}

		protected override void Unload()
		{
			progressAnimator.Unload();
			progressLabelAlphaAnimator.Unload();
			fullAnimation.Controller.ActiveChanged -= FullAnimation_ActiveChanged;
			base.Unload();
		}

		/// <summary>
		/// Each show starts idle with no countdown and a reset full animation. The title and
		/// threshold label are set once here, then RefreshNow fills in the progress.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			currentAnimationState = ProgressAnimationState.None;
			OnCurrentAnimationStateChanged();
			timeUntilNextProgress = -1f;
			fullAnimation.Controller.ResetAnimations(withTimers: true);
			refreshFrozen = false;
			picto.Texture = Utils.DataUtils.GetImage(EraStarPrehistoricMilitary, DataUtils.ImageSize.Picto);
			UnitDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition<UnitDefinition>(Snapshots.ArmyCursorSnapshot.PresentationData.LeaderUnitDefinitionName);
			// If the leader definition is not found, an empty name is looked up. When no mapper
			// results, the title becomes an error text naming the requested definition.
			ConstructibleUIMapper leaderUIMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(constructibleDefinition?.Name ?? StaticString.Empty);
			titleLabel.Text = leaderUIMapper?.Title ?? Utils.TextUtils.ErrorText($"Missing UIMapper for UnitDefinition: '{Snapshots.ArmyCursorSnapshot.PresentationData.LeaderUnitDefinitionName}'");
			thresholdLabel.Text = $"/{Snapshots.ArmyCursorSnapshot.PresentationData.GrowthLimit.Format()} [FoodColored]";
			RefreshNow();
			tooltipTarget.Title = "%UnitPreviewTitle";
			tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget, tooltipTarget);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			fullAnimation.Controller.StopAnimations();
			refreshFrozen = false;
			currentAnimationState = ProgressAnimationState.None;
			OnCurrentAnimationStateChanged();
			lastProgressValue = -1f;
			lastUnitCount = -1;
			fullAnimation.Controller.ResetAnimations(withTimers: true);
		}

		/// <summary>
		/// Sets the gauge to the floored percent and the labels to the floored stock. Returning to
		/// None lifts any refresh freeze.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			FixedPoint growthStockFlooredInPercent = presentationData.GrowthStockFlooredInPercent;
			FixedPoint fixedPoint = FixedPoint.Floor(presentationData.GrowthStock);
			_ = presentationData.GrowthLimit;
			int numberOfUnits = presentationData.NumberOfUnits;
			RefreshTooltip();
			progressAnimator.AnimateTo((float)growthStockFlooredInPercent, base.Visibility == VisibilityState.Shown);
			SetProgressLabelText(fixedPoint.Format());
			currentAnimationState = ProgressAnimationState.None;
			OnCurrentAnimationStateChanged();
			lastProgressValue = (float)growthStockFlooredInPercent;
			lastUnitCount = numberOfUnits;
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			progressAnimator.SpecificUpdate();
			progressLabelAlphaAnimator.SpecificUpdate();
			// The delay counts down by frame time. At zero, InitialDelay leads to Progress and
			// InitialDelayWithNewUnit leads to NewUnit, and the matching animation starts.
			if (currentAnimationState == ProgressAnimationState.InitialDelay || currentAnimationState == ProgressAnimationState.InitialDelayWithNewUnit)
			{
				if (!(timeUntilNextProgress < 0f))
				{
					timeUntilNextProgress -= Time.deltaTime;
					if (timeUntilNextProgress <= 0f)
					{
						currentAnimationState = ((currentAnimationState != ProgressAnimationState.InitialDelay) ? ProgressAnimationState.NewUnit : ProgressAnimationState.Progress);
						OnCurrentAnimationStateChanged();
						AnimateProgressRefresh();
					}
				}
			}
			else if (currentAnimationState == ProgressAnimationState.ProgressReset)
			{
				// Waits until the drain to zero has finished before refilling to the current
				// percent.
				if (!progressAnimator.InProgress)
				{
					currentAnimationState = ProgressAnimationState.Progress;
					OnCurrentAnimationStateChanged();
					AnimateProgressRefresh();
				}
			}
			else if (currentAnimationState == ProgressAnimationState.Progress && !progressAnimator.InProgress)
			{
				currentAnimationState = ProgressAnimationState.None;
				OnCurrentAnimationStateChanged();
			}
		}

		/// <summary>
		/// In NewUnit, the gauge fills to 1 and the labels show the growth limit while the full
		/// animation restarts; FullAnimation_ActiveChanged takes over when that animation stops. In
		/// any other state, the labels show the stock and the gauge fills to the floored percent.
		/// </summary>
		private void AnimateProgressRefresh()
		{
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			FixedPoint growthStock = presentationData.GrowthStock;
			FixedPoint growthStockFlooredInPercent = presentationData.GrowthStockFlooredInPercent;
			FixedPoint growthLimit = presentationData.GrowthLimit;
			if (currentAnimationState == ProgressAnimationState.NewUnit)
			{
				// Snapping alpha to 0 before fading to 1 makes the new label text fade in even if
				// it was already visible.
				progressLabelAlphaAnimator.AnimateTo(0f, instant: true);
				progressLabelAlphaAnimator.AnimateTo(1f);
				SetProgressLabelText(growthLimit.Format());
				progressAnimator.Speed = progressSpeed;
				progressAnimator.AnimateTo(1f);
				fullAnimation.Controller.ResetAnimations(withTimers: true);
				fullAnimation.Controller.StartAnimations(fromStart: true);
				return;
			}
			progressLabelAlphaAnimator.AnimateTo(0f, instant: true);
			progressLabelAlphaAnimator.AnimateTo(1f);
			SetProgressLabelText(growthStock.Format());
			progressAnimator.Speed = progressSpeed;
			progressAnimator.AnimateTo((float)growthStockFlooredInPercent);
		}

		private void SetProgressLabelText(string value)
		{
			// A null label array is treated as empty.
			int labelCount = ((progressLabels != null) ? progressLabels.Length : 0);
			for (int i = 0; i < labelCount; i++)
			{
				progressLabels[i].Text = value;
			}
		}

		/// <summary>
		/// Finds the first era-star entry with a non-negative pool index and the prehistoric growth
		/// name. If there is none, the default struct's name stays empty, so the tooltip is cleared
		/// and a warning is logged.
		/// </summary>
		private void RefreshTooltip()
		{
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			EraStarInfo eraStarInfo = default(EraStarInfo);
			int eraStarCount = currentEmpireInfo.EraStarInfo.Length;
			for (int i = 0; i < eraStarCount; i++)
			{
				if (currentEmpireInfo.EraStarInfo[i].PoolAllocationIndex >= 0 && currentEmpireInfo.EraStarInfo[i].EraStarDefinitionName == EraStarPrehistoricMilitary)
				{
					eraStarInfo = currentEmpireInfo.EraStarInfo[i];
					break;
				}
			}
			if (StaticString.IsNullOrEmpty(eraStarInfo.EraStarDefinitionName))
			{
				tooltip.Message = string.Empty;
				Diagnostics.LogWarning("EraStar '{0}' is inactive on local empire", EraStarPrehistoricMilitary);
				return;
			}
			// The level is clamped to the last threshold. For example, level 5 with 3 thresholds
			// reads index 2.
			FixedPoint levelThreshold = eraStarInfo.Thresholds[Mathf.Min(eraStarInfo.Thresholds.Length - 1, eraStarInfo.Level)];
			FixedPoint growthLimit = Snapshots.ArmyCursorSnapshot.PresentationData.GrowthLimit;
			FixedPoint growthStock = Snapshots.ArmyCursorSnapshot.PresentationData.GrowthStock;
			tooltipTarget.Description = Utils.TextUtils.Localize("%UnitPreviewDescription", growthStock.Format(), growthLimit.Format(), levelThreshold.Format(), false, false, false);
		}

		/// <summary>
		/// Listeners are told only on an actual change, so repeated calls in the same state raise
		/// nothing.
		/// </summary>
		private void OnCurrentAnimationStateChanged()
		{
			bool shouldFreezeRefresh = currentAnimationState != ProgressAnimationState.None && currentAnimationState != ProgressAnimationState.ProgressReset;
			if (refreshFrozen != shouldFreezeRefresh)
			{
				refreshFrozen = shouldFreezeRefresh;
				if (base.Shown)
				{
					this.RefreshFrozenChanged?.Invoke(refreshFrozen);
				}
			}
		}

		/// <summary>
		/// This reacts only when the full animation turns inactive during NewUnit. The gauge then
		/// drains to zero at the reset speed, the labels show the current stock, and SpecificUpdate
		/// refills once the drain finishes.
		/// </summary>
		private void FullAnimation_ActiveChanged(bool active)
		{
			if (currentAnimationState != ProgressAnimationState.NewUnit || active)
			{
				return;
			}
			fullAnimation.Controller.ResetAnimations(withTimers: true);
			progressAnimator.Speed = progressResetSpeed;
			progressAnimator.AnimateTo(0f);
			SetProgressLabelText(Snapshots.ArmyCursorSnapshot.PresentationData.GrowthStock.Format());
			currentAnimationState = ProgressAnimationState.ProgressReset;
			OnCurrentAnimationStateChanged();
		}
	}
}
