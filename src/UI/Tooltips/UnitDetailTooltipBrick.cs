/*
 * Builds the unit-detail part of a tooltip, showing the unit's class with its icon, its specialty,
 * and a warning when a land unit is at sea. Bind takes the unit definition either directly from
 * the target or through a raise-army definition's unit to build. Localize then turns a mapper name
 * into a "Title: Description" line in the shared GameUtils.StringBuilder.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
	public class UnitDetailTooltipBrick : TooltipBrick
	{
		[SerializeField]
		private UIAbstractImage unitClassIcon;

		[SerializeField]
		private UILabel unitClassLabel;

		[SerializeField]
		private UILabel unitSpecialtyLabel;

		[SerializeField]
		private UILabel abilitiesDisabledOnSea;

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			UnitDefinition unitDefinition = null;
			if (target is IConstructibleDefinitionProvider constructibleDefinitionProvider)
			{
				ConstructibleDefinition constructibleDefinition = constructibleDefinitionProvider.ConstructibleDefinition;
				if (constructibleDefinition is RaiseArmyDefinition raiseArmyDefinition)
				{
					// A raise-army definition only names the unit it creates, so the real
					// UnitDefinition is looked up in the datatable.
					unitDefinition = raiseArmyDefinition.UnitToBuild.GetDatatableElement<UnitDefinition, ConstructibleDefinition>();
				}
				else if (constructibleDefinition is UnitDefinition directUnitDefinition)
				{
					unitDefinition = directUnitDefinition;
				}
			}
			if (unitDefinition == null)
			{
				// A target with no resolvable unit definition fails the bind, and none of the
				// labels below are touched.
				return false;
			}
			unitClassLabel.Text = this.Localize(unitDefinition.UnitClassName);
			// If there is no mapper, or it has no small image, the icon falls back to a plain
			// white texture.
			unitClassIcon.Texture = DataUtils.GetUIMapper(unitDefinition.UnitClassName)?.GetImage(Helpers.DataUtils.ImageSize.Small) ?? UITexture.White;
			if (!StaticString.IsNullOrEmpty(unitDefinition.UnitSpecialty.ElementName))
			{
				unitSpecialtyLabel.Text = this.Localize(unitDefinition.UnitSpecialty.ElementName);
				// Localize leaves the shared builder holding the text it just returned, so this
				// length test checks that text.
				unitSpecialtyLabel.UITransform.VisibleSelf = GameUtils.StringBuilder.Length > 0;
			}
			else
			{
				unitSpecialtyLabel.UITransform.VisibleSelf = false;
			}
			bool visibleSelf = false;
			if (target is IUnitAdditionalInformationProvider unitAdditionalInformationProvider)
			{
				// The sea warning is only for land units. A target that does not report sea status
				// never shows it.
				visibleSelf = unitDefinition is LandUnitDefinition && unitAdditionalInformationProvider.UnitAtSea;
			}
			abilitiesDisabledOnSea.UITransform.VisibleSelf = visibleSelf;
			return true;
		}

		/// <summary>
		/// Clears and reuses the shared GameUtils.StringBuilder, so any text a caller left there is
		/// lost. A missing mapper still gives a visible line: the raw name followed by error-styled
		/// text.
		/// </summary>
		private string Localize(StaticString uiMapperName)
		{
			GameUtils.StringBuilder.Clear();
			UIMapper uIMapper = DataUtils.GetUIMapper(uiMapperName);
			if (uIMapper != null)
			{
				GameUtils.StringBuilder.Append(TextUtils.StartLocalize("%StringWithColonFormat").AddParam(TextUtils.Localize(uIMapper.Title)).Translate());
				GameUtils.StringBuilder.Append(" ");
				GameUtils.StringBuilder.Append(TextUtils.Localize(uIMapper.Description));
			}
			else
			{
				GameUtils.StringBuilder.Append($"{uiMapperName}: {TextUtils.ErrorText("Missing UIMapper")}");
			}
			return GameUtils.StringBuilder.ToString();
		}
	}
}
