/*
 * Holds tooltip class definitions in public static fields that are filled by reflection from the
 * UITooltipClassDefinition database. InitializeStatics looks up every field of that type, using
 * the field's own name as the database key. Each field name must therefore match a database entry
 * exactly. ReleaseStatics sets all those fields back to null. Between ReleaseStatics and the next
 * InitializeStatics, the fields are null.
 */
using Cyrotor.Framework;
using Cyrotor.UI;
using Cyrotor.UI.Tooltips;
using System.Reflection;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{   
	public static class TooltipUtils
	{
		#region Tooltip Definition
		/// <summary>
		/// Every public static field of this type is loaded automatically by name. Renaming a field
		/// changes which definition it receives, and a new field needs a database entry with the
		/// same name.
		/// </summary>
		public static UITooltipClassDefinition ActionControls;
		public static UITooltipClassDefinition ActionControlsWithCosts;
		public static UITooltipClassDefinition ActionControlsWithUnit;
		public static UITooltipClassDefinition Affinity;
		public static UITooltipClassDefinition AffinityRaiseReservist;
		public static UITooltipClassDefinition AffinityStealPopulation;
		public static UITooltipClassDefinition Constructible;
		public static UITooltipClassDefinition ConstructibleUnlock;
		public static UITooltipClassDefinition FactionTrait;
		public static UITooltipClassDefinition SettlementProperty;
		public static UITooltipClassDefinition DistrictPlacement;
		public static UITooltipClassDefinition Simple;
		public static UITooltipClassDefinition Failure;
		public static UITooltipClassDefinition Unit;
		public static UITooltipClassDefinition UnitUnlock;
		public static UITooltipClassDefinition MilitarySingleStat;
		public static UITooltipClassDefinition VeterancySingleStat;
		public static UITooltipClassDefinition Influence;
		public static UITooltipClassDefinition NaturalWonder;
		public static UITooltipClassDefinition Religion;
		public static UITooltipClassDefinition ReligionInfluence;
		public static UITooltipClassDefinition Tenet;
		public static UITooltipClassDefinition HolySite;
		public static UITooltipClassDefinition Faith;
		public static UITooltipClassDefinition Resource;
		public static UITooltipClassDefinition UnlockEmpireBonus;
		public static UITooltipClassDefinition CostModifier;
		public static UITooltipClassDefinition ArmyStripePower;
		public static UITooltipClassDefinition DiplomaticRelation;
		public static UITooltipClassDefinition DiplomaticAction;
		public static UITooltipClassDefinition DiplomaticDemandEffect;
		public static UITooltipClassDefinition DiplomaticAIAttitude;
		public static UITooltipClassDefinition DiplomaticAIFeedback;
		public static UITooltipClassDefinition DiplomaticAgreement;
		public static UITooltipClassDefinition MinorFactionName;
		public static UITooltipClassDefinition MinorFactionRelationScore;
		public static UITooltipClassDefinition MinorFactionRelationLevel;
		public static UITooltipClassDefinition PropertyBreakdown;
		public static UITooltipClassDefinition TitleAndDescription;
		public static UITooltipClassDefinition TitleWithImageAndDescription;
		public static UITooltipClassDefinition CultureEmpire;
		public static UITooltipClassDefinition TradeRoadNode;
		public static UITooltipClassDefinition Civics;
		public static UITooltipClassDefinition CivicsPointsEmpire;
		public static UITooltipClassDefinition RevolutionGauge;
		public static UITooltipClassDefinition IdeologyAxisRulers;
		public static UITooltipClassDefinition CulturalProximity;
		public static UITooltipClassDefinition StatusCategory;
		public static UITooltipClassDefinition StatusCategoryPreview;
		public static UITooltipClassDefinition Fame;
		public static UITooltipClassDefinition PlayerStatus;
		public static UITooltipClassDefinition FameReward;
		public static UITooltipClassDefinition GameplayOrientationHint;
		public static UITooltipClassDefinition GlobalPollution;
		public static UITooltipClassDefinition TerritoryPollution;
		public static UITooltipClassDefinition Terrain;
		public static UITooltipClassDefinition BattleTerrain;
		public static UITooltipClassDefinition Ransack;
		public static UITooltipClassDefinition ForwardedResources;
		#endregion

		public static void InitializeStatics()
		{
			IDatabase<UITooltipClassDefinition> uitooltipDefinitionsDatabase = Databases.GetDatabase<UITooltipClassDefinition>(false);
			// With no binding flags, GetFields returns only public fields. A private field of this
			// type would never be filled or cleared.
			foreach (FieldInfo fieldInfo in typeof(TooltipUtils).GetFields())
			{
				if (fieldInfo.FieldType == typeof(UITooltipClassDefinition))
				{
					// The field name becomes the lookup key; for example the field Simple loads
					// the entry named Simple.
					UITooltipClassDefinition uiTooltipClassDefinition = uitooltipDefinitionsDatabase.GetValue(new StaticString(fieldInfo.Name));

					// A missing entry is logged, and the loop continues. That field keeps whatever
					// value it already held.
					if (uiTooltipClassDefinition == null)
					{
						Cyrotor.UI.Diagnostics.LogError("UITooltipClassDefinition '{0}' could not be loaded from database.", fieldInfo.Name);
						continue;
					}

					// The target is null because the fields are static.
					fieldInfo.SetValue(null, uiTooltipClassDefinition);
				}
			}
		}

		public static void ReleaseStatics()
		{
			foreach (FieldInfo fieldInfo in typeof(TooltipUtils).GetFields())
			{
				if (fieldInfo.FieldType == typeof(UITooltipClassDefinition))
				{
					// Clears every field of the definition type, including any that failed to
					// load.
					fieldInfo.SetValue(null, null);
				}
			}
		}
	}
}
