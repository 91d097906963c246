/*
 * Builds the attack preview card for one battle unit. The header shows the empire background
 * colour, artwork, title and veterancy, and the content shows the health preview, combat strength
 * and its breakdown lines. Style tags compare the unit with its base strength and flag it as dead.
 * PostLoad binds the combat strength item and PreUnload unbinds it. Load caches the veterancy
 * images and reloads the style listeners, and Unload reverses both. Refresh redraws everything
 * from the unit, forecast and damage.
 */
using System;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.UI.Styles.Scene;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleScreen_UnitAttackPreview : UIComponent
	{
        #region Properties

        /// <summary>
        /// Height of the content table alone, without the header.
        /// </summary>
        public float MinimumHeight => content.UITransform.Height;

        #endregion
        #region Fields - Serialized

        // Header
        [UnityEngine.Header("Header")]
        [UnityEngine.SerializeField]
		private UIAbstractImage headerBackground;

		[UnityEngine.SerializeField]
		private UIImage unitArtwork;

		[UnityEngine.SerializeField]
		private UITransform veterancyGroup;
		/// <summary>
		/// Filled from the veterancy group's children in Load and nulled in Unload;
		/// RefreshVeterancy treats null as zero images.
		/// </summary>
		[System.NonSerialized]
		private UIImage[] veterancyImages;

		[UnityEngine.SerializeField]
		private UILabel veterancyLabel;

		[UnityEngine.SerializeField]
		private UILabel title;

		// Content
		[UnityEngine.Header("Content")]
		[UnityEngine.SerializeField]
		private UITable1D content;

		[UnityEngine.SerializeField]
		private BattleScreen_HealthPreview healthPreview;

		[UnityEngine.SerializeField]
		private MilitarySingleStatItem combatStrength;
		[UnityEngine.SerializeField]
		private UITransform combatStrengthBreakdownLinesGroup;
		[UnityEngine.SerializeField]
		private BattleScreen_CombatStrengthBreakdownLine combatStrengthBreakdownLineSample;
		/// <summary>
		/// Pool of breakdown lines that grows on demand and never shrinks; unused lines are hidden.
		/// </summary>
		[NonSerialized]
		private BattleScreen_CombatStrengthBreakdownLine[] allCombatStrengthBreakdownLines;

		[UnityEngine.SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		#endregion
		#region Methods			

		public void PostLoad()
		{
			this.combatStrength.Bind<UIArmySingleStats>(UIMilitarySingleStats.CombatStrength, UIArmySingleStats.Circle);
		}

		public void PreUnload()
		{
			this.combatStrength.Unbind();
		}

		public void Refresh(PresentationBattleUnit presentationBattleUnit, in ForecastCombatStrength forecastCombatStrength, in Damage damage)
		{
			// Header
			this.headerBackground.Color = GameUtils.GetEmpireColor(presentationBattleUnit.EmpireIndex, EmpireColor.BackgroundEmpire);
			// A ref readonly local reads the unit info in place, without copying it.
			ref readonly BattleReportUnitInfo srcBattleReportUnitInfo = ref presentationBattleUnit.BattleUnitInfoRef;
			this.RefreshUnit(presentationBattleUnit.Definition);
			this.RefreshVeterancy((int)srcBattleReportUnitInfo.VeterancyLevel);

			// Content
			this.healthPreview.Refresh(presentationBattleUnit.GetHealthRatio(), srcBattleReportUnitInfo.HealthMax, damage);
			this.RefreshCombatStrength(forecastCombatStrength);
			this.RefreshStyleTags(srcBattleReportUnitInfo, forecastCombatStrength, damage);
		}

		protected override void Load()
        {
			// The group is loaded before the base load and before its child images are collected.
			this.veterancyGroup.LoadIfNecessary();
			base.Load();

			this.veterancyImages = this.veterancyGroup.GetComponentsInChildren<UIImage>();

			this.styleTagsListeners.Reload();
		}

		protected override void Unload()
        {
			this.styleTagsListeners.Unload();

			this.veterancyImages = null;

			base.Unload();
		}

		private void RefreshUnit(UnitDefinition unitDefinition)
        {
			UIMapper unitMapper = unitDefinition.Name.GetUIMapper();
			this.unitArtwork.Texture = unitMapper?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.None;
			this.unitArtwork.enabled = this.unitArtwork.TextureRef.IsDefined;

			this.title.Text = unitMapper?.Title ?? unitDefinition.Name.ToString().ErrorText();
		}

		private void RefreshVeterancy(int veterancyLevel)
		{
			int veterancyImagesCount = this.veterancyImages?.Length ?? 0;
			// Icons are used when there are at least as many images as levels. For example, with 3
			// images, level 2 lights the first two and level 5 falls back to the label "x5". Level
			// 0 always uses icons, with none active.
			bool areIconsDisplayed = veterancyImagesCount >= veterancyLevel;

			if (areIconsDisplayed)
            {
				for (int i = 0; i < veterancyImagesCount; ++i)
                {
					ref UIStyleController styleController = ref this.veterancyImages[i].StyleController;
					// The shared tag accumulator is cleared for each image so one image's Active
					// tag doesn't carry to the next.
					DataUtils.AdditionalTagAcc.Clear();

					if (i < veterancyLevel)
                    {
						DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Active);
					}

					styleController.SetAdditionalTags(ref DataUtils.AdditionalTagAcc);
				}
			}
            else
            {
				this.veterancyLabel.Text = "x" + veterancyLevel;
			}

			this.veterancyGroup.UITransform.VisibleSelf = areIconsDisplayed;
			this.veterancyLabel.UITransform.VisibleSelf = !areIconsDisplayed;
		}

		private void RefreshCombatStrength(in ForecastCombatStrength forecastCombatStrength)
        {
			this.combatStrength.Refresh(SimulationEntityGUID.Zero, forecastCombatStrength.SimulationEntityGUID, forecastCombatStrength.CombatStrength);

			int linesCount = forecastCombatStrength.CombatStrengthBreakdown.Lines.Count;
			int combatStrengthBreakdownLinesCount = this.allCombatStrengthBreakdownLines?.Length ?? 0;
			// When there are too few lines, children are reserved from the sample up to linesCount
			// and the pool is re-read from the group.
			if (combatStrengthBreakdownLinesCount < linesCount)
            {
				this.combatStrengthBreakdownLinesGroup.ReserveChildren(linesCount, this.combatStrengthBreakdownLineSample.transform, "Item");
				this.allCombatStrengthBreakdownLines = this.combatStrengthBreakdownLinesGroup.GetComponentsInChildren<BattleScreen_CombatStrengthBreakdownLine>();

				combatStrengthBreakdownLinesCount = this.allCombatStrengthBreakdownLines.Length;
			}
			// Tracks the widest value text so every value column can share that width; -1 means
			// any measured width replaces it.
			float valueWidthMax = -1.0f;
			// This parameter array is reused for every Localize call below, and slot 0 is
			// overwritten before each call.
			LocalizedStringParameter[] parameters = Utils.TextUtils.LocalizationParametersByLength[1];
			for (int i = 0; i < linesCount; ++i)
			{
				ref readonly AttackForecastPropertyBreakdownOutput.Line line = ref forecastCombatStrength.CombatStrengthBreakdown.Lines[i];
				BattleScreen_CombatStrengthBreakdownLine breakdownLine = this.allCombatStrengthBreakdownLines[i];
				// The base value line shows the plain amount. Other lines show a signed amount,
				// coloured positive only when the gain is above zero, so a zero gain gets the
				// negative colour.
				if (line.IsBaseValue)
				{
					parameters[0] = new LocalizedStringParameter { StringValue = line.Gain.Format() };
					breakdownLine.Value.Text = UIServiceAccessManager.LocalizationService.Localize("%BattleAttackPreviewCombatStrengthValue", (parameters[0].StringValue + " [CombatStrength]").DebugInfoText(), parameters);
					breakdownLine.Description.Text = UIServiceAccessManager.LocalizationService.Localize("%BattleAttackPreviewBaseCombatStrengthDescription", "Combat Strength".DebugInfoText());
				}
				else
				{
					string amount = line.Gain.Format(0, showsPlus: true);
					string color = line.Gain > FixedPoint.Zero ? TextUtils.PositiveColorHexa : TextUtils.NegativeBColorHexa;
					parameters[0] = new LocalizedStringParameter { StringValue = amount.ColorizeText(color) };
					breakdownLine.Value.Text = UIServiceAccessManager.LocalizationService.Localize("%BattleAttackPreviewCombatStrengthValue", (parameters[0].StringValue + " [CombatStrength]").DebugInfoText(), parameters);

					parameters[0] = new LocalizedStringParameter { StringValue = line.DescriptorTitle };
					breakdownLine.Description.Text = UIServiceAccessManager.LocalizationService.Localize("%BattleAttackPreviewBonusMalusDescription", ("from " + parameters[0].StringValue).DebugInfoText(), parameters);
				}
				// Measured after the text is set, so the width reflects the localized value.
				valueWidthMax = Mathf.Max(breakdownLine.Value.TextWidthWithMargins, valueWidthMax);
				breakdownLine.UITransform.VisibleSelf = true;
			}

			// Hides pooled lines beyond this forecast's count.
			for (int i = linesCount; i < combatStrengthBreakdownLinesCount; ++i)
			{
				this.allCombatStrengthBreakdownLines[i].UITransform.VisibleSelf = false;
			}

			// Second pass, run once every width is known: it applies the widest value width to
			// each line and sizes each line to its taller text.
			for (int i = 0; i < linesCount; ++i)
            {
				BattleScreen_CombatStrengthBreakdownLine breakdownLine = this.allCombatStrengthBreakdownLines[i];

				UITransform breakdownLineTransform = breakdownLine.UITransform;
				breakdownLineTransform.VisibleSelf = false;
				breakdownLineTransform.VisibleSelf = true;

				breakdownLine.Value.UITransform.Width = valueWidthMax;
				breakdownLineTransform.Height = Mathf.Max(breakdownLine.Value.TextHeightWithMargins, breakdownLine.Description.TextHeightWithMargins);
			}
		}

		private void RefreshStyleTags(in BattleReportUnitInfo unitInfo, in ForecastCombatStrength forecastCombatStrength, in Damage damage)
        {
			// Tags are cleared, rebuilt from this forecast, and applied only once all are added.
			this.styleTagsListeners.ClearTags();

			FixedPoint combatStrength = forecastCombatStrength.CombatStrength;
			FixedPoint baseCombatStrength = unitInfo.BaseStrength;
			// Compared with base strength: higher adds Better, lower adds Worse, and equal adds
			// neither.
			if (combatStrength > baseCombatStrength)
            {
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Better);
			}
			else if (combatStrength < baseCombatStrength)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Worse);
			}

			// Current health is ceiling(ratio × max), for example 0.25 × 40 = 10. Dead is added
			// when even the minimum damage reaches that, so here a minimum of 10 qualifies.
			if (FixedPoint.Ceiling(unitInfo.HealthRatio * unitInfo.HealthMax) <= damage.MinimumDamage)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dead);
			}

			this.styleTagsListeners.ApplyTags();
        }

		#endregion
	}
}
