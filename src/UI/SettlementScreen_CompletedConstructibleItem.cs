/*
 * A list item for one completed settlement improvement. Bind copies the definition's name, family
 * and level into fields, then fills the portrait, the category picto and the tooltip target from
 * UI mappers. Error text or placeholder textures stand in when a mapper is missing. The category
 * group is visible only when the definition has a category other than Undefined. The copied fields
 * give the sort order used by the completed constructibles panel, and Unbind puts them back to
 * empty and -1.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using static Cyrotor.Mercury.UI.Helpers.DataUtils;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class SettlementScreen_CompletedConstructibleItem : UIComponent, IComparable<SettlementScreen_CompletedConstructibleItem>
	{
		private ConstructibleItemTooltipTarget tooltipTarget = new ConstructibleItemTooltipTarget();

		/// <summary>
		/// The name, family and level are copied here so that sorting and lookup by name work
		/// without going back to the definition.
		/// </summary>
		private StaticString settlementImprovementDefinitionName = StaticString.Empty;

		private StaticString settlementImprovementFamilyName = StaticString.Empty;

		/// <summary>
		/// -1 marks an item that is not bound.
		/// </summary>
		private int settlementImprovementLevel = -1;

		[UnityEngine.SerializeField]
		private ConstructibleItemPortrait portrait;

		[UnityEngine.SerializeField]
		private UITooltip tooltip;

		[UnityEngine.SerializeField]
		private UITransform constructibleCategoryGroup;

		[UnityEngine.SerializeField]
		private UIAbstractImage constructibleCategory;

		public StaticString SettlementImprovementDefinitionName
		{
			get
			{
				return settlementImprovementDefinitionName;
			}
		}

		public void Bind(SettlementImprovementDefinition definition, SimulationEntityGUID settlementGuid)
		{
			settlementImprovementDefinitionName = definition.Name;
			settlementImprovementFamilyName = definition.Family;
			settlementImprovementLevel = definition.Level;
			UIMapper uiMapper = Utils.DataUtils.GetUIMapper(definition.Name);
			portrait.Refresh(definition);
			portrait.ConstructibleTexture = uiMapper?.GetImage(ImageSize.Small) ?? UITexture.None;
			bool hasCategory = definition.Category != ConstructibleCategory.Undefined;
			constructibleCategoryGroup.UITransform.VisibleSelf = hasCategory;
			if (hasCategory)
			{
				UIMapper categoryMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(definition.Category);
				constructibleCategory.Texture = categoryMapper?.GetImage(ImageSize.Picto) ?? UITexture.None;
				// Magenta is the fallback color when the category has no mapper.
				constructibleCategory.Color = categoryMapper?.Color ?? UnityEngine.Color.magenta;
			}
			// When the mapper is missing, the title falls back to error text holding the
			// definition's name.
			tooltipTarget.Title = uiMapper?.Title ?? Utils.TextUtils.ErrorText(definition.Name.ToString());
			tooltipTarget.Description = uiMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			tooltipTarget.Image = uiMapper?.GetImage(ImageSize.Tooltip) ?? UITexture.None;
			tooltipTarget.ConstructibleDefinition = definition;
			// The tooltip target carries both the definition and the settlement GUID.
			tooltipTarget.SettlementGUID = settlementGuid;
			tooltipTarget.DebugInfo = definition.ToString();
			tooltip.Bind(tooltipTarget);
		}

		public void Unbind()
		{
			tooltip.Unbind();
			tooltipTarget.Clear();
			settlementImprovementDefinitionName = StaticString.Empty;
			settlementImprovementFamilyName = StaticString.Empty;
			settlementImprovementLevel = -1;
		}

		/// <summary>
		/// Orders by family, then by level, then by definition name. For example, family A level 1
		/// sorts before family A level 2, and two items with the same family and level are ordered
		/// by name.
		/// </summary>
		int IComparable<SettlementScreen_CompletedConstructibleItem>.CompareTo(SettlementScreen_CompletedConstructibleItem other)
		{
			int comparison = settlementImprovementFamilyName.CompareTo(other.settlementImprovementFamilyName);
			if (comparison != 0)
			{
				return comparison;
			}
			comparison = settlementImprovementLevel.CompareTo(other.settlementImprovementLevel);
			if (comparison != 0)
			{
				return comparison;
			}
			return settlementImprovementDefinitionName.CompareTo(other.settlementImprovementDefinitionName);
		}
	}
}
