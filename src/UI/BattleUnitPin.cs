/*
 * Displays one battle unit as a pin: an empire-colored shape with the unit class icon, a health
 * gauge with damage preview and damage popups, veterancy stars or a counter, the current order
 * picto, a status list and a hidden-from-opponent marker. PostLoad and PreUnload wire the UI
 * controls and animators, while Bind and Unbind attach the pin to a PresentationBattleUnit and to
 * the choreography events. Refresh rebuilds every visual from BattleUnitInfoRef, and
 * SpecificUpdate advances the animators and counts down the damage popup with Time.deltaTime. A
 * health drop seen by Refresh is only stored in storedHealthRatioChanged. The gauge and popup
 * react later, when a choreography synchronization event for this unit calls OnHealthChanged.
 */
using System;
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.UI.Helpers;
using static Cyrotor.Mercury.UI.Helpers.DataUtils;
using static Cyrotor.Mercury.UI.Helpers.PresentationUtils;
using Cyrotor.Mercury.UI.Tooltips;
using UITooltips = Cyrotor.Mercury.UI.Helpers.TooltipUtils;
using UIEmpire = Cyrotor.Mercury.Interop.EmpireInfo;
using MilitaryForceDefinition = Cyrotor.Mercury.UI.Helpers.GameUtils.MilitaryForceHelper;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Presentation.Presentation;
	/// <summary>
	/// Pin specialized for PresentationBattleUnit. Serialized fields are assigned on the prefab,
	/// and the non-serialized state below is reset in Unbind.
	/// </summary>
	public class BattleUnitPin : Pin<global::Cyrotor.Mercury.Presentation.PresentationBattleUnit>
	{
		/// <summary>
		/// Hexadecimal string representing the color of the Pin Line when the battle unit is unselected
		/// </summary>
		public const string UnselectedColorHexa = "1E1C0A";

		[SerializeField]
		private UITransform pinLine = null;
		/// <summary>
		/// Gets the pin UITransform representing the vertical line
		/// </summary>
		public UITransform PinLine
		{ get { return this.pinLine; } }
		/// <summary>
		/// Its height is copied to this pin's own UITransform on every SpecificUpdate, so the pin
		/// grows and shrinks with the line and content table.
		/// </summary>
		[SerializeField]
		private UITransform pinAndLineTable = null;
		/// <summary>
		/// Its gradient is swapped between the gradient captured in PostLoad and the empire
		/// gradient in RefreshOuterAndLineColors.
		/// </summary>
		[SerializeField]
		private UIAbstractImage pinLineImage = null;
		/// <summary>
		/// The toggle state is the selection state. Its Switch, MouseEnter and MouseLeave events
		/// are subscribed in PostLoad, and its Stamp gets tutorial tags in RefreshStamp.
		/// </summary>
		[SerializeField]
		private UIToggle selectionToggle = null;
		[SerializeField]
		private UIImage outerBorder = null;
		[SerializeField]
		private UIImage shapeBackground = null;
		[SerializeField]
		private UIImage shapeBorder = null;
		[SerializeField]
		private UIImage unitFamilyIcon = null;
		/// <summary>
		/// Shown only by the damage preview, when even the minimum predicted damage brings health
		/// to zero.
		/// </summary>
		[SerializeField]
		private UIShowable deadShowable = null;
		/// <summary>
		/// Its controller is reversed or reset by RefreshVeterancy when veterancy appears or
		/// disappears.
		/// </summary>
		[SerializeField]
		private global::Cyrotor.UI.Animations.UIAnimationComponent heightAnimationComponent = null;

		[Header("HealthGauge")]
		[SerializeField]
		private UIShowable healthGaugeShowable = null;
		[SerializeField]
		private UnitItemHealthGauge healthGauge = null;

		[Header("Veterancy")]
		[SerializeField]
		private int numberOfSupportedVeterancyStars = 3;
		[SerializeField]
		private UIShowable veterancyShowable = null;
		[SerializeField]
		private UITransform veterancyLayout = null;
		/// <summary>
		/// Null entries are skipped. Levels beyond the array length just leave the extra stars
		/// unshown.
		/// </summary>
		[SerializeField]
		private UITransform[] veterancyItems = null;
		[SerializeField]
		private UILabel veterancyLabel = null;

		[Header("Preview Damage")]
		[SerializeField]
		private UIShowable previewDamageShowable = null;
		[SerializeField]
		private UILabel previewDamageLabel = null;

		/// <summary>
		/// Seconds the damage popup stays visible after OnHealthChanged, counted down in
		/// SpecificUpdate.
		/// </summary>
		[Header("Damage")]
		[SerializeField]
		[Range(0f, 10f)]
		private float damageShowingDuration = 1f;
		[SerializeField]
		private UIShowable damageShowable = null;
		[SerializeField]
		private UILabel damageLabel = null;

		[Header("Current Order")]
		[SerializeField]
		private UIShowable isWaitingShowable = null;
		[SerializeField]
		private UIShowable currentOrderShowable = null;
		[SerializeField]
		private UIAbstractImage currentOrderPicto = null;
		[SerializeField]
		private UITooltip currentOrderTooltip = null;

		[Header("Others")]
		[SerializeField]
		private UIShowable unitVisibilityShowable = null;

		[SerializeField]
		private BattleUnitPin_Statuses statuses = null;

		/// <summary>
		/// Holds the Highlighted tag set by HighlightBattleUnit.
		/// </summary>
		[SerializeField]
		private StyleAdditionalTagListeners additionalTagListeners;
		/// <summary>
		/// Holds the Dead, HasPlayed and Locked tags rebuilt on each Refresh.
		/// </summary>
		[SerializeField]
		private StyleAdditionalTagListeners specificFeedbacksTagListeners;

		/// <summary>
		/// Both animators get their getter and setter lambdas in PostLoad and only advance when
		/// SpecificUpdate calls them.
		/// </summary>
		[SerializeField]
		private FuzzyColorAnimator outerColorAnimator = new FuzzyColorAnimator();
		[SerializeField]
		private FuzzyFloatAnimator healthGaugeFloatAnimator = new FuzzyFloatAnimator();

		/// <summary>
		/// Single object reused by the order tooltip: bound in Bind, its description rewritten in
		/// RefreshCurrentOrder, cleared in Unbind.
		/// </summary>
		[NonSerialized]
		private TitleAndDescription currentOrderTooltipTarget = new TitleAndDescription();

		/// <summary>
		/// Gradient instances filled in place on each refresh instead of being created anew.
		/// </summary>
		[NonSerialized]
		private UIGradient empireBackgroundGradientCache = new UIGradient();
		[NonSerialized]
		private UIGradient empireLineGradientCache = new UIGradient();
		/// <summary>
		/// Replaced in PostLoad by the prefab's own line gradient. It is restored when the pin is
		/// neither selected nor hovered, and its alpha keys are reused for the empire line.
		/// </summary>
		[NonSerialized]
		private UIGradient initialLineGradientCache = new UIGradient();

		private BattleScreen battleScreen = null;
		/// <summary>
		/// Last health ratio read from the unit, compared against the new ratio to detect a change.
		/// </summary>
		private float currentHealthRatio = 1f;
		private bool isToggleHovered = false;
		/// <summary>
		/// True while this unit is the attacker or defender of a running fight sequence. It blocks
		/// the damage preview.
		/// </summary>
		private bool isExecutingFightingSequence = false;
		/// <summary>
		/// Health lost but not yet shown on the gauge, as a ratio where 1 is full health.
		/// </summary>
		private float storedHealthRatioChanged = 0f;
		private float currentDamagePopupDuration = 0f;
		/// <summary>
		/// Lets RefreshVeterancy run the show and height animations only when veterancy is gained
		/// or lost.
		/// </summary>
		private bool hadVeterancy = false;

		/// <summary>
		/// Filled by BattleScreen.FillPreviewResultFor and read right after in
		/// RefreshPreviewResults.
		/// </summary>
		private DamageResult damagePreviewResult;

		public override void Bind(PresentationBattleUnit presentationBattleUnit)
		{
			base.Bind(presentationBattleUnit);

			// Kept for the damage preview query in RefreshPreviewResults.
			battleScreen = WindowsUtils.GetWindow<BattleScreen>();
			// All three subscriptions are removed in Unbind. If one stayed, a rebound pin would
			// react to another unit's events.
			PresentationChoreographyController.UnitFightSequenceExecution += PresentationUnitChoreographyController_UnitFightSequenceExecution;
			PresentationChoreographyController.UISynchronizationPointReached += PresentationChoreographyController_UISynchronizationPointReached;
			PresentationChoreographyController.ForceUISynchronizationPointReached += PresentationChoreographyController_ForceUISynchronizationPointReached;

			// Starts highlighted if the cursor already points at this unit.
			bool isHovered = false;
			if (PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor)
				isHovered = battleUnitCursor.BattleUnit.SimulationEntityGuid == this.PresentationInfo.SimulationEntityGuid;
			HighlightBattleUnit(isHovered);

			// Snaps both the stored ratio and the gauge to the current health, so the first
			// Refresh sees no change and shows no damage.
			this.currentHealthRatio = this.PresentationInfo.GetHealthRatio();
			this.healthGaugeFloatAnimator.AnimateTo(this.currentHealthRatio, true);

			currentOrderTooltip.Bind(UITooltips.TitleAndDescription, currentOrderTooltipTarget);
			healthGauge.Regeneration = 0f;

			// Instant, so veterancy appears without animation when the pin is first bound.
			RefreshVeterancy(true);

			statuses.Bind(ref presentationBattleUnit.BattleUnitInfoRef);

			base.RefreshNow();
		}

		public override void Unbind()
		{
			battleScreen = null;

			// Clears the UI hover flag on the world entity, which would otherwise stay hovered
			// after the pin leaves.
			PresentationInfo.PresentationEntityFeedback?.SetHovered(false, PresentationEntityFeedback.ActivationFlags.UI);
			PresentationChoreographyController.UnitFightSequenceExecution -= PresentationUnitChoreographyController_UnitFightSequenceExecution;
			PresentationChoreographyController.UISynchronizationPointReached -= PresentationChoreographyController_UISynchronizationPointReached;
			PresentationChoreographyController.ForceUISynchronizationPointReached -= PresentationChoreographyController_ForceUISynchronizationPointReached;

			// Resets all per-unit state so a later Bind to another unit starts clean.
			isExecutingFightingSequence = false;
			damagePreviewResult = default;
			healthGauge.MinimumDamagePreview = 0f;
			healthGauge.MaximumDamagePreview = 0f;
			deadShowable.Hide(true);
			isToggleHovered = false;
			storedHealthRatioChanged = 0f;
			currentDamagePopupDuration = 0f;
			hadVeterancy = false;

			currentOrderTooltip.Unbind(true);
			currentOrderTooltipTarget.Clear();

			statuses.Unbind();

			base.Unbind();
		}

		/// <summary>
		/// Compares by simulation GUID rather than by reference.
		/// </summary>
		public override bool IsBoundTo(PresentationBattleUnit presentationBattleUnit)
		{
			return PresentationInfo.SimulationEntityGuid == presentationBattleUnit.SimulationEntityGuid;
		}

		public void SelectBattleUnit(bool select)
		{
			selectionToggle.State = select;
			RefreshNow();
		}
		/// <summary>
		/// Clears the tags first, then adds Highlighted only when not selected, so the selected
		/// style is never mixed with the highlight. The highlight flag is passed as force, so a
		/// highlight alone gives the empire colors.
		/// </summary>
		public void HighlightBattleUnit(bool highlight, bool instant = false)
		{
			additionalTagListeners.ClearTags(!highlight, instant);
			if (highlight && !selectionToggle.State)
				additionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, true, instant);

			RefreshOuterAndLineColors(highlight);
		}

		public override void PostLoad(PinsSubset_Old<PresentationBattleUnit> pinsSubset)
		{
			base.PostLoad(pinsSubset);

			selectionToggle.Switch += SelectionToggle_Switch;
			selectionToggle.MouseEnter += SelectionToggle_MouseEnter;
			selectionToggle.MouseLeave += SelectionToggle_MouseLeave;

			additionalTagListeners.Reload();
			specificFeedbacksTagListeners.Reload();

			// Ties the float animator to the gauge health and the color animator to the outer
			// border color.
			healthGaugeFloatAnimator.Load(
				() => { return healthGauge.Health; }, 
				(float x) => { healthGauge.Health = x; });
			outerColorAnimator.Load(
				() => { return outerBorder.Color; }, 
				(Color x) => { outerBorder.Color = x; }); 

			// Captures the designer's line gradient before any empire gradient replaces it.
			initialLineGradientCache = pinLineImage.Gradient;

			statuses.PostLoad(WindowsUtils.GetWindow<PinsWindow>().GetPinsSubset<BattleUnitPinsSubset>());

			currentOrderShowable.VisibilityChange += CurrentOrderShowable_VisibilityChange;
		}
		public override void PreUnload()
		{
			selectionToggle.Switch -= SelectionToggle_Switch;
			selectionToggle.MouseEnter -= SelectionToggle_MouseEnter;
			selectionToggle.MouseLeave -= SelectionToggle_MouseLeave;

			additionalTagListeners.Unload();
			specificFeedbacksTagListeners.Unload();
			healthGaugeFloatAnimator.Unload();
			outerColorAnimator.Unload();

			initialLineGradientCache = null;

			statuses.PreUnload();

			currentOrderShowable.VisibilityChange -= CurrentOrderShowable_VisibilityChange;

			base.PreUnload();
		}

		/// <summary>
		/// Syncs the selection with the current battle unit cursor when the pin starts showing.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			if (PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor)
				SelectBattleUnit(battleUnitCursor.BattleUnitGuid == this.PresentationInfo.SimulationEntityGuid);

			healthGaugeShowable.Show(instant);

			statuses.Show(instant);
		}
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			// Drops selection and highlight instantly, so a pin shown again later does not start
			// highlighted.
			selectionToggle.State = false;
			HighlightBattleUnit(false, true);

			deadShowable.Hide(instant);
			isWaitingShowable.Hide(instant);
			currentOrderShowable.Hide(instant);
			healthGaugeShowable.Hide(instant);
			previewDamageShowable.Hide(instant);
			damageShowable.Hide(instant);
			unitVisibilityShowable.Hide(instant);

			statuses.Hide(instant);
		}

		/// <summary>
		/// Runs the per-frame work. Without a bound unit it logs, hides the pin and stops.
		/// </summary>
		protected override void SpecificUpdate()
		{
			if (this.PresentationInfo == null)
			{
				Diagnostics.LogWarning("Trying to refresh a BattleUnitPin without PresentationBattleUnit.");
				Hide(true);
				return;
			}

			base.SpecificUpdate();

			UITransform.Height = pinAndLineTable.Height;
			healthGaugeFloatAnimator.SpecificUpdate();
			outerColorAnimator.SpecificUpdate();
			// The highlight follows the world entity's hover on every update, so hovering the unit
			// in the scene also highlights its pin.
			HighlightBattleUnit(PresentationInfo.PresentationEntityFeedback?.Hovered ?? false);

			// Popup timer. With damageShowingDuration 1, the popup hides on the first update after
			// about one second of frame time has passed.
			if (currentDamagePopupDuration > 0f)
				currentDamagePopupDuration -= Time.deltaTime;
			if (currentDamagePopupDuration <= 0f && damageShowable.Shown)
				damageShowable.Hide(false);
		}
		/// <summary>
		/// Rebuilds all visuals from BattleUnitInfoRef. Health changes are only stored here, and
		/// shown later by the synchronization handlers.
		/// </summary>
		protected override void Refresh()
		{
			if (this.PresentationInfo == null)
			{
				Diagnostics.LogWarning("Trying to refresh a BattleUnitPin without PresentationBattleUnit.");
				Hide(true);
				return;
			}

			base.Refresh();

			PresentationBattle presentationBattle = this.PresentationInfo.PresentationBattle;
			ref BattleReportUnitInfo battleReportUnitInfo = ref this.PresentationInfo.BattleUnitInfoRef;

			ref UIEmpire uiEmpire = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[battleReportUnitInfo.EmpireIndex];

			// Fills the background with the unit's empire gradient, drawn at an angle of HalfPI.
			Utils.GameUtils.FillEmpireGradient(uiEmpire.EmpireIndex, empireBackgroundGradientCache);
			empireBackgroundGradientCache.LineAngle = MathUtils.HalfPI;
			shapeBackground.Gradient = empireBackgroundGradientCache;
			shapeBorder.Color = uiEmpire.SecondaryColor;
			RefreshOuterAndLineColors();

			MilitaryForceDefinition militaryForceDefinition = Utils.GameUtils.MilitaryForce;
			UnitDefinition unitDefinition = militaryForceDefinition.GetUnitDefinition(battleReportUnitInfo.UnitDefinitionName);
			// Looks up the class icon of the unit definition, falling back to a white texture when
			// there is no mapper.
			UIMapper unitClassUIMapper = Utils.DataUtils.GetUIMapper(unitDefinition.UnitClassName);
			unitFamilyIcon.Texture = unitClassUIMapper?.GetImage(ImageSize.Small) ?? UITexture.White;

			RefreshVeterancy(false);

			// A change counts only if the new ratio differs from both the last seen ratio and the
			// value the gauge shows. From 1.0 to 0.6, 0.4 is added to storedHealthRatioChanged
			// while the gauge stays at 1.0.
			float newHealthRatio = this.PresentationInfo.GetHealthRatio();
			if (!Mathf.Approximately(newHealthRatio, currentHealthRatio) && !Mathf.Approximately(healthGauge.Health, newHealthRatio))
			{
				storedHealthRatioChanged += (currentHealthRatio - newHealthRatio);
				currentHealthRatio = newHealthRatio;
			}

			RefreshPreviewResults(presentationBattle);

			healthGaugeShowable.UpdateVisibility(currentHealthRatio > 0f);

			// Order status and the locked flag are computed once and shared by the feedback tags
			// and the order picto.
			BattleOrderStatus battleOrderStatus = MilitaryForce.GetBattleUnitCurrentBattleOrderStatus(ref battleReportUnitInfo);
			bool isLocked = MilitaryForce.ShouldShowUnitIsLockedFeedback(ref battleReportUnitInfo, battleOrderStatus, presentationBattle);
			RefreshSpecificFeedbacks(ref battleReportUnitInfo, isLocked);

			RefreshCurrentOrder(ref battleReportUnitInfo, battleOrderStatus, isLocked);

			RefreshUnitVisibilityFeedback(presentationBattle, ref battleReportUnitInfo);

			statuses.Refresh(ref battleReportUnitInfo);

			RefreshStamp();
		}

		/// <summary>
		/// Shows the damage preview only during the local empire's contender round. It also needs a
		/// friendly unit selected and an enemy hovered, no damage popup showing and no fight
		/// running on this unit.
		/// </summary>
		private void RefreshPreviewResults(PresentationBattle presentationBattle)
		{
			bool showCalculatedPreview = false;
			if (presentationBattle != null
				&& presentationBattle.CurrentBattleState == PresentationBattleStatus.ContenderRound
				&& presentationBattle.CurrentPlayingEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				if (presentationBattle.HasFriendlySelectedAndEnemyHoveredForPreview()
					&& !damageShowable.Shown
					&& !isExecutingFightingSequence)
				{
					battleScreen.FillPreviewResultFor(this.PresentationInfo.SimulationEntityGuid, ref damagePreviewResult);
					// An invalid defender or zero minimum and maximum damage hides the preview.
					showCalculatedPreview = damagePreviewResult.Defender.IsValid && (damagePreviewResult.Damage.MinimumDamage > FixedPoint.Zero || damagePreviewResult.Damage.MaximumDamage > FixedPoint.Zero);
				}
			}

			if (!showCalculatedPreview)
			{
				previewDamageShowable.Hide();
				deadShowable.Hide();
				healthGauge.MinimumDamagePreview = 0f;
				healthGauge.MaximumDamagePreview = 0f;
				return;
			}

			// Damage is read in points out of 100. At ratio 0.5, health is 50, and damage 20 to 70
			// is clamped to 20 to 50. The predicted ratios are then 0.3 and 0.
			FixedPoint currentHealthRatioFP = FixedPoint.Clamp(this.PresentationInfo.GetHealthRatio(), FixedPoint.Zero, FixedPoint.One);
			FixedPoint healthHundred = (FixedPoint)100f;
			FixedPoint currentHealth = currentHealthRatioFP * healthHundred;

			FixedPoint minimumDamage = FixedPoint.Min(currentHealth, damagePreviewResult.Damage.MinimumDamage);
			FixedPoint maximumDamage = FixedPoint.Min(currentHealth, damagePreviewResult.Damage.MaximumDamage);

			FixedPoint predictedMaximumHealthRatio = FixedPoint.Max(FixedPoint.Zero, currentHealthRatioFP - (minimumDamage / healthHundred));
			FixedPoint predictedMinimumHealthRatio = FixedPoint.Max(FixedPoint.Zero, currentHealthRatioFP - (maximumDamage / healthHundred));

			string minimumDamageString = Utils.FormatUtils.FormatAmount(-minimumDamage, false, Helpers.Rounding.Automatic, true);
			string maximumDamageString = Utils.FormatUtils.FormatAmount(-maximumDamage, false, Helpers.Rounding.Automatic, true);

			// The unit is marked dead only if even the minimum damage kills. In that case only the
			// maximum damage is printed.
			bool isBattleUnitDead = predictedMaximumHealthRatio <= FixedPoint.Zero;
			if (isBattleUnitDead)
				previewDamageLabel.Text = maximumDamageString + " [Damage]";
			else
				previewDamageLabel.Text = minimumDamageString + " [Damage] ; " + maximumDamageString + " [Damage]";

			previewDamageShowable.Show();
			deadShowable.UpdateVisibility(isBattleUnitDead);

			RefreshPredictedHealthGauge((float)predictedMinimumHealthRatio, (float)predictedMaximumHealthRatio);
		}
		/// <summary>
		/// Turns predicted ratios into amounts relative to the gauge's displayed health, with 1
		/// when a prediction reaches zero. Gauge 0.5 with predicted ratios 0.3 and 0 gives a
		/// minimum of 0.2 and a maximum of 1.
		/// </summary>
		private void RefreshPredictedHealthGauge(float predictedMinimumHealthRatio, float predictedMaximumHealthRatio)
		{
			float currentHealth = healthGauge.Health;
			healthGauge.MinimumDamagePreview = predictedMaximumHealthRatio <= 0f ? 1f : currentHealth - predictedMaximumHealthRatio;
			healthGauge.MaximumDamagePreview = predictedMinimumHealthRatio <= 0f ? 1f : currentHealth - predictedMinimumHealthRatio;
		}

		/// <summary>
		/// Chooses stars or the "x" label from the level, and animates the section only when
		/// veterancy is gained or lost, or when called as instant.
		/// </summary>
		private void RefreshVeterancy(bool instant)
		{
			int veterancyLevel = (int)this.PresentationInfo.BattleUnitInfoRef.VeterancyLevel;

			bool useStars = veterancyLevel <= numberOfSupportedVeterancyStars;
			veterancyLayout.VisibleSelf = useStars;
			veterancyLabel.UITransform.VisibleSelf = !useStars;

			if (useStars)
			{
				for (int i = 0, length = veterancyItems.Length; i < length; ++i)
				{
					if (veterancyItems[i] == null)
						continue;

					// Shows the first veterancyLevel stars. Level 0 hides them all.
					veterancyItems[i].VisibleSelf = i <= veterancyLevel - 1;
				}
			}
			else
				veterancyLabel.Text = "x" + veterancyLevel.ToString();

			bool hasVeterancy = veterancyLevel > 0;
			// Without instant, the height animation is reversed with !hasVeterancy, so its
			// direction follows gain or loss. With instant, the animations are reset straight to
			// their end state.
			if (hasVeterancy != hadVeterancy || instant)
			{
				veterancyShowable.UpdateVisibility(hasVeterancy, instant);
				hadVeterancy = hasVeterancy;
				if (!instant)
					heightAnimationComponent.Controller.ReverseAnimations(!hasVeterancy);
				else
				{
					heightAnimationComponent.Controller.ReverseAnimations(false);
					heightAnimationComponent.Controller.ResetAnimations(!hasVeterancy, true);
				}
			}
		}

		/// <summary>
		/// Dead wins over HasPlayed and Locked. Tags are cleared and applied on every call, so
		/// stale feedback never remains.
		/// </summary>
		private void RefreshSpecificFeedbacks(ref BattleReportUnitInfo battleReportUnitInfo, bool isLocked)
		{
			specificFeedbacksTagListeners.ClearTags(false, false);
			if (battleReportUnitInfo.IsDead 
				|| battleReportUnitInfo.HealthRatio <= FixedPoint.Zero)
				specificFeedbacksTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Dead, false, false);
			else
			{
				if (MilitaryForce.ShouldShowUnitPlayedFeedback(ref battleReportUnitInfo, this.PresentationInfo.PresentationBattle))
					specificFeedbacksTagListeners.AddTag(StyleAdditionalTagsIdentifiers.HasPlayed, false, false);
				if (isLocked)
					specificFeedbacksTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
			}

			specificFeedbacksTagListeners.ApplyTags(false);
		}

		/// <summary>
		/// When locked, the picto and tooltip describe the order status instead of the order type.
		/// A missing mapper gives error text in the tooltip and no picto.
		/// </summary>
		private void RefreshCurrentOrder(ref BattleReportUnitInfo battleReportUnitInfo, BattleOrderStatus battleOrderStatus, bool isLocked)
		{
			isWaitingShowable.UpdateVisibility(isLocked);

			BattleOrderType battleOrderType = MilitaryForce.GetBattleUnitCurrentBattleOrderType(ref battleReportUnitInfo);
			bool showCurrentOrder = isLocked; // the UI uses the battle order status for the current order tooltip and picto when the unit is locked (the locked feedback instead of the current order)
			if (!showCurrentOrder)
				showCurrentOrder |= MilitaryForce.ShouldShowBattleUnitCurrentOrderType(ref battleReportUnitInfo, battleOrderType, battleOrderStatus, this.PresentationInfo.PresentationBattle);
			currentOrderShowable.UpdateVisibility(showCurrentOrder);
			if (!showCurrentOrder)
				return;

			UIMapper battleOrderEnumUIMappers = null;
			if (isLocked)
			{
				battleOrderEnumUIMappers = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(battleOrderStatus);
				currentOrderTooltipTarget.Description = battleOrderEnumUIMappers?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for " + battleOrderStatus.GetType().Name + ": '" + battleOrderStatus.ToString() + "'");
			}
			else
			{
				battleOrderEnumUIMappers = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(battleOrderType);
				currentOrderTooltipTarget.Description = battleOrderEnumUIMappers?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for " + battleOrderType.GetType().Name + ": '" + battleOrderType.ToString() + "'");
			}
			currentOrderPicto.Texture = battleOrderEnumUIMappers?.GetImage(ImageSize.Picto) ?? UITexture.None;
		}

		/// <summary>
		/// Hidden first, so each early return leaves the marker off.
		/// </summary>
		private void RefreshUnitVisibilityFeedback(PresentationBattle presentationBattle, ref BattleReportUnitInfo battleReportUnitInfo)
		{
			unitVisibilityShowable.UpdateVisibility(false);

			if (presentationBattle == null)
				return;

			// Marks a local unit only in the contender round, and only if the opposing leader is a
			// major empire that neither sees the unit's tile nor has detected it. Seeing the tile
			// does not count when the unit is stealth.
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
				return;

			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (battleReportUnitInfo.EmpireIndex != localEmpireIndex)
				return;

			int localContenderIndex = presentationBattle.GetContenderIndex(localEmpireIndex);
			if (localContenderIndex < 0)
				return;

			int opponentEmpireIndex;
			if (presentationBattle.Contenders.Data[localContenderIndex].Role == BattleGroupRoleType.Attacker)
				opponentEmpireIndex = presentationBattle.GetGroupInfo(BattleGroupRoleType.Defender).LeaderEmpireIndex;
			else
				opponentEmpireIndex = presentationBattle.GetGroupInfo(BattleGroupRoleType.Attacker).LeaderEmpireIndex;

			int tile = battleReportUnitInfo.WorldPosition.ToTileIndex();

			if (Utils.GameUtils.IsMinorEmpire(opponentEmpireIndex) || Utils.GameUtils.IsLesserEmpire(opponentEmpireIndex))
				return;
			if (PresentationVisibilityController.IsTileVisible(tile, opponentEmpireIndex) && !battleReportUnitInfo.IsStealth)
				return;
			if (PresentationVisibilityController.IsTileDetected(tile, opponentEmpireIndex))
				return;

			unitVisibilityShowable.UpdateVisibility(true);
		}

		/// <summary>
		/// Selected, hovered or forced pins take the empire's primary color and a line gradient at
		/// 3 × HalfPI. Others take the color parsed from UnselectedColorHexa and the captured
		/// gradient.
		/// </summary>
		private void RefreshOuterAndLineColors(bool force = false)
		{
			if (PresentationInfo == null || PresentationInfo.PresentationEntityFeedback == null)
				return;
			if (selectionToggle.State || isToggleHovered || PresentationInfo.PresentationEntityFeedback.Hovered || force)
			{
				ref UIEmpire uiEmpire = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[PresentationInfo.EmpireIndex];

				outerColorAnimator.AnimateTo(uiEmpire.PrimaryColor);
				Utils.GameUtils.FillEmpireGradient(uiEmpire.EmpireIndex, empireLineGradientCache);
				empireLineGradientCache.LineAngle = MathUtils.HalfPI * 3f;
				pinLineImage.Gradient = empireLineGradientCache;
				// Copies the alpha keys of the captured gradient, so the empire line keeps the
				// prefab's transparency.
				pinLineImage.Gradient.AlphaKeys = initialLineGradientCache.AlphaKeys;
			}
			else // not hovered or selected
			{
				Color unhoveredColor = Cyrotor.Mercury.UI.Helpers.TextUtils.GetColorFromString(UnselectedColorHexa);
				outerColorAnimator.AnimateTo(unhoveredColor);
				pinLineImage.Gradient = initialLineGradientCache;
			}
		}
		/// <summary>
		/// Tags the selection stamp for tutorial targeting when the unit belongs to the local
		/// empire. Nothing is done until the stamp is loaded.
		/// </summary>
		private void RefreshStamp()
		{
			if (!selectionToggle.Stamp.IsLoaded)
				return;

			selectionToggle.Stamp.ClearTags();

			if (PresentationInfo.BattleUnitInfoRef.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				selectionToggle.Stamp.AddTag(TutorialTags.LocalEmpireTag);
		}

		/// <summary>
		/// Animates the gauge down from its displayed value by the stored amount and shows the loss
		/// ×100 as a popup. A stored 0.4 moves the gauge from 1.0 to 0.6 and formats -40.
		/// </summary>
		private void OnHealthChanged()
		{
			if (Mathf.Approximately(storedHealthRatioChanged, 0f))
				return;

			healthGaugeFloatAnimator.AnimateTo(healthGauge.Health - storedHealthRatioChanged);
			damageLabel.Text = Utils.FormatUtils.FormatAmount(-(FixedPoint)storedHealthRatioChanged * 100f, true) + " [Damage]";
			damageShowable.Show();
			storedHealthRatioChanged = 0f;
			currentDamagePopupDuration = damageShowingDuration;
		}

		/// <summary>
		/// Reacts only when the toggle turns on. Bombard and external support cursors take the
		/// click as a left click; otherwise the cursor switches to this unit, found by GUID in its
		/// battle.
		/// </summary>
		private void SelectionToggle_Switch(IUIToggle toggle, bool state)
		{
			if (!state)
				return;

			Presentation.Cursor currentCursor = PresentationCursorController.CurrentCursor;
			if (currentCursor is ArmyBombardCursor armyBombardCursor)
			{
				armyBombardCursor.OnClick(MouseButton.Left);
				return;
			}

			if (currentCursor is BattleReportExternalSupportCursor battleReportExternalSupportCursor)
			{
				battleReportExternalSupportCursor.OnClick(MouseButton.Left);
				return;
			}

			if (PresentationInfo.PresentationBattle.TryGetBattleUnit(PresentationInfo.SimulationEntityGuid, out PresentationBattleUnit presentationBattleUnit))
			{
				PresentationCursorController.ChangeToBattleReportUnitCursor(presentationBattleUnit);
			}
		}
		/// <summary>
		/// The world entity is marked hovered only while the pin is not selected.
		/// </summary>
		private void SelectionToggle_MouseEnter(IUIControl control, Vector2 mousePosition)
		{
			isToggleHovered = true;
			RefreshOuterAndLineColors();

			if (PresentationInfo != null)
			{
				if (!selectionToggle.State)
					PresentationInfo.PresentationEntityFeedback?.SetHovered(true, PresentationEntityFeedback.ActivationFlags.UI);
			}
		}
		private void SelectionToggle_MouseLeave(IUIControl control, Vector2 mousePosition)
		{
			if (PresentationInfo == null)
				return;

			isToggleHovered = false;
			RefreshOuterAndLineColors();

			if (!selectionToggle.State) 
				PresentationInfo.PresentationEntityFeedback?.SetHovered(false, PresentationEntityFeedback.ActivationFlags.UI);
		}

		/// <summary>
		/// A missing attacker or defender is treated as GUID Zero. Only fights involving this unit
		/// change the flag.
		/// </summary>
		private void PresentationUnitChoreographyController_UnitFightSequenceExecution(PresentationBattleUnit attackerPresentationBattleUnit, PresentationBattleUnit defenderPresentationBattleUnit, bool fightSequenceStarted)
		{
			SimulationEntityGUID attackerBattleUnitGUID = attackerPresentationBattleUnit != null ? attackerPresentationBattleUnit.SimulationEntityGuid : SimulationEntityGUID.Zero;
			SimulationEntityGUID defenderBattleUnitGUID = defenderPresentationBattleUnit != null ? defenderPresentationBattleUnit.SimulationEntityGuid : SimulationEntityGUID.Zero;
			if (attackerBattleUnitGUID != this.PresentationInfo.SimulationEntityGuid && defenderBattleUnitGUID != this.PresentationInfo.SimulationEntityGuid)
				return;

			isExecutingFightingSequence = fightSequenceStarted;
			Dirtyfy();
		}
		/// <summary>
		/// The synchronization point for this unit is when the stored health loss finally reaches
		/// the gauge and popup.
		/// </summary>
		private void PresentationChoreographyController_UISynchronizationPointReached(SimulationEntityGUID attackerGUID, SimulationEntityGUID defenderGUID)
		{
			if (attackerGUID != this.PresentationInfo.SimulationEntityGuid && defenderGUID != this.PresentationInfo.SimulationEntityGuid)
				return;

			if (storedHealthRatioChanged != 0f)
				OnHealthChanged();

			Dirtyfy();
		}
		/// <summary>
		/// Reads the health now and shows the difference at once. A drop from 0.8 to 0.5 stores 0.3
		/// before OnHealthChanged.
		/// </summary>
		private void PresentationChoreographyController_ForceUISynchronizationPointReached(SimulationEntityGUID unitGUID)
		{
			if (unitGUID != this.PresentationInfo.SimulationEntityGuid)
				return;

			float newHealthRatio = this.PresentationInfo.GetHealthRatio();
			if (newHealthRatio <= currentHealthRatio)
				storedHealthRatioChanged = currentHealthRatio - newHealthRatio;
			else
				storedHealthRatioChanged = (1f - newHealthRatio);
			currentHealthRatio = newHealthRatio;

			OnHealthChanged();
			Dirtyfy();
		}

		/// <summary>
		/// The status list is hidden instantly as soon as the order picto starts hiding. It is
		/// shown again once the picto is fully shown.
		/// </summary>
		private void CurrentOrderShowable_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			if (newState == UIAbstractShowable.VisibilityState.WillStartHiding && statuses.Shown)
				statuses.Hide(true);
			if (newState == UIAbstractShowable.VisibilityState.Shown)
				statuses.Show(false);
		}
	}
}
