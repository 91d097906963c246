/*
 * Displays one civic sale item: the civic title and choice title with their tooltips, a list of
 * effect rows, and portraits for the constructibles named in the choice's effects. Bind fills all
 * of these from the civic info and then shows the component. Unbind hides it, unbinds both
 * tooltips and clears every pooled row and portrait. Effect rows and constructible portraits are
 * pooled children: each pool is grown to the needed count and filled from index zero, and any
 * entry past the used count is hidden and cleared. A missing UI mapper falls back to a placeholder
 * title and an empty description.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UILabel = Cyrotor.UI.Renderers.UILabel;

namespace Cyrotor.Mercury.UI
{
	public class CulturalOsmosisAppendixSalePanel_CivicItem : UIComponent
	{
		public void Bind(ref OsmosisCivicInfo civicInfo)
		{
			// The mapper may be null. The title then falls back to a message naming the
			// definition, and the description falls back to empty.
			CivicsUIMapper civicsUIMapper = Utils.DataUtils.GetUIMapper<CivicsUIMapper>(civicInfo.CivicDefinitionName);
			UILabel civicsTitleLabel = this.civicsTitle;
			string civicsTitleText;
			if (civicsUIMapper == null)
			{
				civicsTitleText = null;
			}
			else
			{
				civicsTitleText = civicsUIMapper.Title;
			}
			civicsTitleLabel.Text = (civicsTitleText ?? string.Format("Missing UIMapper for Civics {0}", civicInfo.CivicDefinitionName));
			this.civicsTitleTooltipTarget.Title = this.civicsTitle.Text;
			TitleAndDescription civicsTarget = this.civicsTitleTooltipTarget;
			string civicsDescription;
			if (civicsUIMapper == null)
			{
				civicsDescription = null;
			}
			else
			{
				civicsDescription = civicsUIMapper.Description;
			}
			civicsTarget.Description = (civicsDescription ?? string.Empty);
			this.civicsTitleTooltipTarget.DebugInfo = civicInfo.CivicDefinitionName.ToString();
			// The same target object is passed as both tooltip arguments. The definition name is
			// kept as debug info.
			this.civicsTitleTooltip.Bind(TooltipUtils.TitleAndDescription, this.civicsTitleTooltipTarget, this.civicsTitleTooltipTarget);
			UIMapper choiceUIMapper = Utils.DataUtils.GetUIMapper(civicInfo.EffectChoiceName);
			UILabel choiceTitleLabel = this.choiceTitle;
			string choiceTitleText;
			if (choiceUIMapper == null)
			{
				choiceTitleText = null;
			}
			else
			{
				choiceTitleText = choiceUIMapper.Title;
			}
			choiceTitleLabel.Text = (choiceTitleText ?? string.Format("Missing UIMapper for CivicsChoice {0}", civicInfo.CivicDefinitionName));
			this.civicsChoiceTooltipTarget.Title = this.choiceTitle.Text;
			TitleAndDescription choiceTarget = this.civicsChoiceTooltipTarget;
			string choiceDescription;
			if (choiceUIMapper == null)
			{
				choiceDescription = null;
			}
			else
			{
				choiceDescription = choiceUIMapper.Description;
			}
			choiceTarget.Description = (choiceDescription ?? string.Empty);
			this.civicsChoiceTooltipTarget.DebugInfo = civicInfo.EffectChoiceName.ToString();
			this.civicsChoiceTooltip.Bind(TooltipUtils.TitleAndDescription, this.civicsChoiceTooltipTarget, this.civicsChoiceTooltipTarget);
			this.RefreshEffects(civicInfo.ChoiceEffectsInfo, ref civicInfo.ChoiceEffectOutput, ref civicInfo.ChoiceCostModifierOutput);
			// The component becomes visible only after every part has been filled.
			base.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			base.UITransform.VisibleSelf = false;
			this.civicsTitleTooltip.Unbind(true);
			this.civicsChoiceTooltip.Unbind(true);
			this.ClearEffects(0);
			this.ClearConstructibles(0);
		}

		protected override void Load()
		{
			base.Load();
			// Stays hidden until the first Bind.
			base.UITransform.VisibleSelf = false;
		}

		private void RefreshEffects(SimulationEventEffectInfo[] allEffectInfos, ref EffectEvaluation effectEvaluation, ref LocalizedCostModifierLineCollection costModifiersEvaluation)
		{
			// One row per effect info, plus one for the combined effects string and one for the
			// cost modifiers string when each is non-empty. For example, 3 infos with both strings
			// reserves 5 rows. Constructible infos are counted here but later skipped, so some
			// reserved rows can stay unused; ClearEffects hides them.
			int effectInfoCount = (allEffectInfos != null) ? allEffectInfos.Length : 0;
			bool hasEffects = !effectEvaluation.IsEmpty;
			bool hasCostModifiers = !costModifiersEvaluation.IsEmpty;
			int numberOfEffects = effectInfoCount + (hasEffects ? 1 : 0) + (hasCostModifiers ? 1 : 0);
			this.ReserveEffectItems(numberOfEffects);
			int itemIndex = 0;
			// The two summary rows come first, then one row per non-constructible info in array
			// order.
			if (hasEffects)
			{
				Utils.GameUtils.StringBuilder.Clear();
				effectEvaluation.BuildEffectsString(Utils.GameUtils.StringBuilder);
				SimulationEventEffectCapsule effectsCapsule = this.allEffectItems[itemIndex++];
				effectsCapsule.Refresh(Utils.GameUtils.StringBuilder.ToString());
				effectsCapsule.UITransform.VisibleSelf = true;
			}
			if (hasCostModifiers)
			{
				Utils.GameUtils.StringBuilder.Clear();
				costModifiersEvaluation.BuildCostModifiersString(Utils.GameUtils.StringBuilder);
				SimulationEventEffectCapsule costModifiersCapsule = this.allEffectItems[itemIndex++];
				costModifiersCapsule.Refresh(Utils.GameUtils.StringBuilder.ToString());
				costModifiersCapsule.UITransform.VisibleSelf = true;
			}
			int constructibleCount = 0;
			for (int i = 0; i < effectInfoCount; i++)
			{
				ref SimulationEventEffectInfo effectInfo = ref allEffectInfos[i];
				// A constructible with a name becomes a portrait instead of a row. Only the count
				// is taken here; RefreshConstructible walks the array again to fill the portraits.
				if (effectInfo.EntityType == SimulationEventEffectInfo.EntityTypes.Constructible && !StaticString.IsNullOrEmpty(effectInfo.EntityName))
				{
					constructibleCount++;
				}
				else
				{
					SimulationEventEffectCapsule effectInfoCapsule = this.allEffectItems[itemIndex++];
					effectInfoCapsule.Refresh(ref effectInfo);
					effectInfoCapsule.UITransform.VisibleSelf = true;
				}
			}
			// Rows from itemIndex onward are hidden, and the group is hidden when no row was
			// filled.
			this.ClearEffects(itemIndex);
			this.effectItemsGroup.VisibleSelf = (itemIndex > 0);
			this.ReserveConstructibleItems(constructibleCount);
			this.RefreshConstructible(allEffectInfos);
		}

		private void ClearEffects(int startingIndex = 0)
		{
			// Hides and clears every row from startingIndex to the end, so 0 clears all of them.
			for (int i = this.allEffectItems.Count; startingIndex < i; startingIndex++)
			{
				SimulationEventEffectCapsule simulationEventEffectCapsule = this.allEffectItems[startingIndex];
				simulationEventEffectCapsule.UITransform.VisibleSelf = false;
				simulationEventEffectCapsule.Clear();
			}
		}

		/// <summary>
		/// Grows the pool only when it is too small: the group reserves children from the sample's
		/// transform, and the list is then refilled from the group's children. Returns the count
		/// after any growth.
		/// </summary>
		private int ReserveEffectItems(int numberOfEffects)
		{
			int count = this.allEffectItems.Count;
			if (count < numberOfEffects)
			{
				this.effectItemsGroup.ReserveChildren(numberOfEffects, this.effectItemSample.transform, "Item");
				this.effectItemsGroup.GetComponentsInChildren<SimulationEventEffectCapsule>(this.allEffectItems);
				count = this.allEffectItems.Count;
			}
			return count;
		}

		/// <summary>
		/// When the pool grows, the struct list is rebuilt from the group's portraits, pairing each
		/// of the first numberOfConstructibles portraits with a new tooltip target. The scratch
		/// list is emptied afterwards.
		/// </summary>
		private int ReserveConstructibleItems(int numberOfConstructibles)
		{
			int count = this.allConstructibleItems.Length;
			if (count < numberOfConstructibles)
			{
				this.constructiblePortraitsGroup.ReserveChildren(numberOfConstructibles, this.constructiblePortraitSample.transform, "Item");
				this.constructiblePortraitsGroup.GetComponentsInChildren<ConstructibleItemPortrait>(this.workingConstructibleItemPortraits);
				this.allConstructibleItems.Clear();
				for (int i = 0; i < numberOfConstructibles; i++)
				{
					CulturalOsmosisAppendixSalePanel_CivicItem.ConstructibleItem constructibleItem = new CulturalOsmosisAppendixSalePanel_CivicItem.ConstructibleItem(this.workingConstructibleItemPortraits[i]);
					this.allConstructibleItems.Add(ref constructibleItem);
				}
				this.workingConstructibleItemPortraits.Clear();
			}
			return count;
		}

		private void RefreshConstructible(SimulationEventEffectInfo[] allInfo)
		{
			int constructibleIndex = 0;
			int infoCount = (allInfo != null) ? allInfo.Length : 0;
			for (int i = 0; i < infoCount; i++)
			{
				ref SimulationEventEffectInfo effectInfo = ref allInfo[i];
				if (effectInfo.EntityType == SimulationEventEffectInfo.EntityTypes.Constructible && !StaticString.IsNullOrEmpty(effectInfo.EntityName))
				{
					ConstructibleDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(effectInfo.EntityName);
					// Portraits are filled in the same order as the matching infos. The index
					// stays within the reserved count because both walks use the same test.
					ref CulturalOsmosisAppendixSalePanel_CivicItem.ConstructibleItem constructibleItem = ref this.allConstructibleItems.Data[constructibleIndex++];
					constructibleItem.Portrait.Refresh(constructibleDefinition);
					constructibleItem.Portrait.ConstructibleTexture = Utils.DataUtils.GetImage(effectInfo.EntityName, DataUtils.ImageSize.Small);
					constructibleItem.TooltipTarget.Refresh(constructibleDefinition);
					UITooltip tooltip = constructibleItem.Portrait.GetTooltip();
					// Not every portrait has a tooltip, so one is bound only when present.
					if (tooltip != null)
					{
						tooltip.Bind(TooltipUtils.Constructible, constructibleItem.TooltipTarget, null);
					}
					constructibleItem.Portrait.UITransform.VisibleSelf = true;
				}
			}
			// Hides the portraits past those filled, and hides the group when none were filled.
			this.ClearConstructibles(constructibleIndex);
			this.constructiblePortraitsGroup.VisibleSelf = (constructibleIndex > 0);
		}

		private void ClearConstructibles(int startingIndex = 0)
		{
			int count = this.allConstructibleItems.Length;
			// Each remaining portrait is hidden, its tooltip unbound if it has one, and its target
			// cleared, so no earlier definition is left on it.
			for (int i = startingIndex; i < count; i++)
			{
				ref CulturalOsmosisAppendixSalePanel_CivicItem.ConstructibleItem constructibleItem = ref this.allConstructibleItems.Data[i];
				constructibleItem.Portrait.UITransform.VisibleSelf = false;
				constructibleItem.Portrait.GetTooltip()?.Unbind(true);
				constructibleItem.TooltipTarget.Clear();
			}
		}

		/// <summary>
		/// Created in code and reused across binds. NonSerialized keeps Unity from serializing
		/// them.
		/// </summary>
		[NonSerialized]
		private TitleAndDescription civicsTitleTooltipTarget = new TitleAndDescription();

		[NonSerialized]
		private TitleAndDescription civicsChoiceTooltipTarget = new TitleAndDescription();

		[SerializeField]
		private UILabel civicsTitle;

		[SerializeField]
		private UILabel choiceTitle;

		[SerializeField]
		private UITooltip civicsTitleTooltip;

		[SerializeField]
		private UITooltip civicsChoiceTooltip;

		[Header("Constructible")]
		[SerializeField]
		private UITransform constructiblePortraitsGroup;

		[SerializeField]
		private ConstructibleItemPortrait constructiblePortraitSample;

		/// <summary>
		/// Pooled portrait entries. They are replaced only when ReserveConstructibleItems grows the
		/// pool.
		/// </summary>
		private ListOfStruct<CulturalOsmosisAppendixSalePanel_CivicItem.ConstructibleItem> allConstructibleItems = new ListOfStruct<CulturalOsmosisAppendixSalePanel_CivicItem.ConstructibleItem>();

		/// <summary>
		/// Scratch list, used only while ReserveConstructibleItems collects portraits.
		/// </summary>
		private List<ConstructibleItemPortrait> workingConstructibleItemPortraits = new List<ConstructibleItemPortrait>();

		[Header("Effects")]
		[SerializeField]
		private UITransform effectItemsGroup;

		[SerializeField]
		private SimulationEventEffectCapsule effectItemSample;

		/// <summary>
		/// Effect rows collected from effectItemsGroup. Their index order is the order in which
		/// rows are filled.
		/// </summary>
		private List<SimulationEventEffectCapsule> allEffectItems = new List<SimulationEventEffectCapsule>();

		/// <summary>
		/// Pairs a pooled portrait with its own tooltip target.
		/// </summary>
		private struct ConstructibleItem
		{
			public ConstructibleItem(ConstructibleItemPortrait portrait)
			{
				this.Portrait = portrait;
				this.TooltipTarget = new ConstructibleItemTooltipTarget();
			}

			public readonly ConstructibleItemPortrait Portrait;

			public readonly ConstructibleItemTooltipTarget TooltipTarget;
		}
	}
}
