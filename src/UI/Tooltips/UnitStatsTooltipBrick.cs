/*
 * Fills a tooltip with a unit's combat, movement, range, upkeep, veterancy, health and portrait,
 * using a unit-properties evaluation fetched asynchronously from the effect mapper service. Bind
 * chooses the source. A target with a non-zero unit GUID is treated as a live unit, with the
 * health bar shown. Otherwise a unit or raise-army definition is used, with health hidden and base
 * strength shown. Bind records this choice, and the empire's money-upkeep rule, in fields that
 * BindRequestedData reads once the operation's result arrives. Load sets the upkeep pictogram from
 * the money resource mapper, and Unbind clears the labels.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
	public class UnitStatsTooltipBrick : AsyncTooltipBrick<UnitPropertiesAsyncOperation>
	{
		[SerializeField]
		private UILabel combatStrengthLabel;

		[SerializeField]
		private UILabel movementPointsLabel;

		[SerializeField]
		private UILabel attackRangeLabel;

		[SerializeField]
		private UITransform upkeepGroup;

		[SerializeField]
		private UILabel upkeepLabel;

		[SerializeField]
		private UIImage upkeepPicto;

		[Header("Optional")]
		[SerializeField]
		private UILabel veterancyLabel;

		[SerializeField]
		private UITransform healthGroup;

		[SerializeField]
		private HealthBar healthBar;

		[SerializeField]
		private UILabel regenLabel;

		[SerializeField]
		private UILabel regenBreakdownLabel;

		[SerializeField]
		private ConstructibleItemPortrait unitPortrait;

		/// <summary>
		/// Set in Bind and read later in BindRequestedData. It is true only for live units.
		/// </summary>
		private bool showHealthBar;

		private bool showMoneyUpkeep;

		/// <summary>
		/// True when the stats come from a definition rather than a live unit. It chooses base
		/// strength over combat strength.
		/// </summary>
		private bool isUnitDefinition;

		public override float PreferedWidth => UITransform.Width;

		public override void Unbind()
		{
			combatStrengthLabel.Text = string.Empty;
			movementPointsLabel.Text = string.Empty;
			attackRangeLabel.Text = string.Empty;
			upkeepLabel.Text = string.Empty;
			isUnitDefinition = false;
			if (veterancyLabel != null)
			{
				veterancyLabel.Text = string.Empty;
			}
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			// A negative empire index means the target has no owning empire, so upkeep stays
			// hidden.
			if (target is IEmpireIndexProvider empireIndexProvider && empireIndexProvider.EmpireIndex >= 0)
			{
				showMoneyUpkeep = GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(empireIndexProvider.EmpireIndex);
			}
			else
			{
				showMoneyUpkeep = false;
			}
			IUnitGUIDProvider unitGUIDProvider = target as IUnitGUIDProvider;
			// The live-unit path is checked first, so a target that offers both a GUID and a
			// definition is shown as the live unit.
			if (unitGUIDProvider != null && unitGUIDProvider.UnitGUID != SimulationEntityGUID.Zero)
			{
				showHealthBar = true;
				isUnitDefinition = false;
				IEffectMapperService service = Services.GetService<IEffectMapperService>();
				TrackAsyncOperation(service.GetUnitProperties(unitGUIDProvider.UnitGUID).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
				return true;
			}
			if (target is IConstructibleDefinitionProvider constructibleDefinitionProvider)
			{
				showHealthBar = false;
				UnitDefinition unitDefinition = constructibleDefinitionProvider.ConstructibleDefinition as UnitDefinition;
				// Both casts are kept because a raise-army definition replaces the unit definition
				// with the unit it builds.
				RaiseArmyDefinition raiseArmyDefinition = constructibleDefinitionProvider.ConstructibleDefinition as RaiseArmyDefinition;
				if (raiseArmyDefinition != null)
				{
					unitDefinition = raiseArmyDefinition.UnitToBuild.GetDatatableElement<UnitDefinition, ConstructibleDefinition>();
				}
				if (unitDefinition != null)
				{
					isUnitDefinition = true;
					IEffectMapperService service = Services.GetService<IEffectMapperService>();
					TrackAsyncOperation(service.GetUnitProperties(unitDefinition).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
					return true;
				}
			}
			return false;
		}

		protected override void Load()
		{
			// The health bar is optional and may be unassigned, but the upkeep pictogram is not.
			healthBar?.LoadIfNecessary();
			upkeepPicto.LoadIfNecessary();
			base.Load();
			UIMapper element;
			// When no mapper exists for the money resource, the pictogram keeps whatever texture
			// and color it already had.
			if (DataUtils.TryGetUIMapper(Helpers.FormatUtils.ResourceMoneyName, out element))
			{
				upkeepPicto.Texture = element.GetImage(Helpers.DataUtils.ImageSize.Picto);
				upkeepPicto.Color = element.Color;
			}
		}

		protected override bool BindRequestedData(UnitPropertiesAsyncOperation asyncOperation)
		{
			UnitPropertiesEvaluation unitPropertiesEvaluation = asyncOperation.UnitPropertiesEvaluation;
			if (healthGroup != null)
			{
				healthGroup.VisibleSelf = showHealthBar;
				if (showHealthBar)
				{
					// Regeneration is shown as a fraction of max hit points. For example, regen 10
					// with 50 hit points gives 0.2. Zero or negative hit points give 0 for both
					// values, so there is no division by zero.
					FixedPoint secondaryValue = ((!(unitPropertiesEvaluation.HitPoints <= FixedPoint.Zero)) ? (unitPropertiesEvaluation.HealthRegen / unitPropertiesEvaluation.HitPoints) : FixedPoint.Zero);
					FixedPoint mainValue = ((!(unitPropertiesEvaluation.HitPoints <= FixedPoint.Zero)) ? unitPropertiesEvaluation.HealthRatio : FixedPoint.Zero);
					if (healthBar != null)
					{
						healthBar.Refresh(mainValue, secondaryValue);
					}
					if (regenLabel != null)
					{
						// The regen label is hidden when regeneration is exactly zero, so it never
						// shows a zero value.
						bool visibleSelf = unitPropertiesEvaluation.HealthRegen != FixedPoint.Zero;
						regenLabel.UITransform.VisibleSelf = visibleSelf;
						if (visibleSelf)
						{
							regenLabel.Text = FormatUtils.FormatNetValue(unitPropertiesEvaluation.HealthRegen);
						}
					}
					if (regenBreakdownLabel != null)
					{
						// The shared builder is cleared first, and the breakdown label is shown
						// only if FillOutput wrote something.
						GameUtils.StringBuilder.Clear();
						asyncOperation.Request.UnitHealthRegenBreakdown.FillOutput(GameUtils.StringBuilder);
						regenBreakdownLabel.Text = GameUtils.StringBuilder.ToString();
						regenBreakdownLabel.UITransform.VisibleSelf = GameUtils.StringBuilder.Length > 0;
					}
				}
			}
			// Definitions have no live combat state, so they show base strength, while live units
			// show their current combat strength.
			combatStrengthLabel.Text = FormatUtils.FormatAmount(isUnitDefinition ? unitPropertiesEvaluation.BaseStrength : unitPropertiesEvaluation.CombatStrength, withPlus: true);
			attackRangeLabel.Text = FormatUtils.FormatAmount(unitPropertiesEvaluation.AttackRange, withPlus: true);
			if (veterancyLabel != null)
			{
				veterancyLabel.Text = FormatUtils.FormatAmount(unitPropertiesEvaluation.Veterancy, withPlus: true);
			}
			// When hidden, the upkeep label keeps whatever text it had, such as the empty text set
			// by Unbind.
			upkeepGroup.VisibleSelf = showMoneyUpkeep;
			if (showMoneyUpkeep)
			{
				upkeepLabel.Text = FormatUtils.FormatMoneyCost(unitPropertiesEvaluation.UnitUpkeep, useColor: false);
			}
			bool isNaval = unitPropertiesEvaluation.IsNaval;
			// Naval units show naval speed and all others show land speed.
			movementPointsLabel.Text = FormatUtils.FormatAmount(isNaval ? unitPropertiesEvaluation.NavalSpeed : unitPropertiesEvaluation.LandSpeed, withPlus: true);
			if (unitPortrait != null)
			{
				UnitDefinition unitDefinition = asyncOperation.Request.UnitDefinition;
				// The portrait is hidden when the request carries no unit definition.
				unitPortrait.UITransform.VisibleSelf = unitDefinition != null;
				if (unitDefinition != null)
				{
					unitPortrait.Refresh(unitDefinition);
					unitPortrait.ConstructibleTexture = DataUtils.GetImage(unitDefinition.Name, Helpers.DataUtils.ImageSize.Small);
				}
			}
			return true;
		}
	}
}
