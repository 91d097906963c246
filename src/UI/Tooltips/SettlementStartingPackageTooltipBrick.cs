/*
 * Lists what a settlement starting package grants: population, industry, and the range of eras its
 * improvements come from. All lines go into the shared game string builder. The brick hides when
 * none of them apply.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class SettlementStartingPackageTooltipBrick : TooltipBrick
	{
		[SerializeField]
		private UILabel startsLabel;

		public override void Unbind()
		{
			startsLabel.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			// This brick, unlike the others, stops when the base bind fails.
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			SettlementStartingPackageDefinition settlementStartingPackageDefinition = null;
			if (target is ISettlementStartingPackageProvider settlementStartingPackageProvider)
			{
				settlementStartingPackageDefinition = settlementStartingPackageProvider.SettlementStartingPackageDefinition;
			}
			// The type's bool conversion also catches the null left when the target is not a
			// package provider.
			if (!settlementStartingPackageDefinition)
			{
				return false;
			}
			// The shared builder is cleared here and copied into the label at the end of the
			// method.
			Utils.GameUtils.StringBuilder.Clear();
			if (settlementStartingPackageDefinition.StartingPopulation > FixedPoint.Zero)
			{
				// Population uses explicit rounding arguments, while industry uses the default
				// formatting.
				Utils.GameUtils.StringBuilder.AppendInNewLine(Utils.TextUtils.StartLocalize("%SettlementStartingPackageTooltipBrickEffectsStartingPopulation", 1).AddParam(Utils.FormatUtils.FormatAmount(settlementStartingPackageDefinition.StartingPopulation, false, Rounding.Round, false, 0, false), true).Translate(null));
			}
			if (settlementStartingPackageDefinition.StartingIndustry > FixedPoint.Zero)
			{
				Utils.GameUtils.StringBuilder.AppendInNewLine(Utils.TextUtils.StartLocalize("%SettlementStartingPackageTooltipBrickEffectsStartingIndustry", 1).AddParam(Utils.FormatUtils.FormatAmount(settlementStartingPackageDefinition.StartingIndustry), true).Translate(null));
			}
			int improvementCount = settlementStartingPackageDefinition.Improvements?.Length ?? 0;
			// Null or empty improvement arrays skip the era line entirely.
			if (improvementCount != 0)
			{
				// These start at the extremes so the first era found sets both bounds.
				// Improvements whose definition or unlock era is null are ignored.
				int minimumEraIndex = int.MaxValue;
				int maximumEraIndex = int.MinValue;
				for (int i = 0; i < improvementCount; i++)
				{
					ConstructibleDefinition datatableElement = settlementStartingPackageDefinition.Improvements[i].GetDatatableElement<ConstructibleDefinition>();
					if (!(datatableElement == null))
					{
						EraDefinition eraOfUnlock = datatableElement.EraOfUnlock;
						if (!(eraOfUnlock == null))
						{
							minimumEraIndex = Mathf.Min(eraOfUnlock.EraIndex, minimumEraIndex);
							maximumEraIndex = Mathf.Max(eraOfUnlock.EraIndex, maximumEraIndex);
						}
					}
				}
				// For example, improvements from eras 1, 3 and 2 give a minimum of 1 and a maximum
				// of 3, each passed through ToRoman.
				Utils.GameUtils.StringBuilder.AppendInNewLine(Utils.TextUtils.StartLocalize("%SettlementStartingPackageTooltipBrickEffectsStartingImprovementsEras", 2).AddParam(Utils.FormatUtils.ToRoman(minimumEraIndex), true).AddParam(Utils.FormatUtils.ToRoman(maximumEraIndex), true).Translate(string.Format("Starts with all infrastructures from eras {0}-{1}", minimumEraIndex, maximumEraIndex)));
			}
			// The brick is shown only if at least one of the three sections wrote text.
			if (Utils.GameUtils.StringBuilder.Length == 0)
			{
				return false;
			}
			startsLabel.Text = Utils.GameUtils.StringBuilder.ToString();
			return true;
		}
	}
}
