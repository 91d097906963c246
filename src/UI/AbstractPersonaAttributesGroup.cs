/*
 * Fills three rows of slot items (archetypes, biases, strengths) from one of three persona data
 * shapes, then grades the summed bias and strength quality into a difficulty label. Each public
 * Refresh resets hasAnyAttribute, turns its input into a slot count plus values, and calls the
 * archetype, bias, strength and quality helpers in that order, because RefreshQuality needs the
 * sums the bias and strength helpers return through out. Item arrays grow lazily by cloning a
 * hidden sample into the matching container and are reused across calls, with surplus items hidden
 * rather than removed. The quality label is optional and is attached with Bind and detached with
 * Unbind.
 */
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	/// <summary>
	/// Base for screens that show a persona's attributes as slot rows; each row has a sample item
	/// that is cloned into its container on demand.
	/// </summary>
	public abstract class AbstractPersonaAttributesGroup : UIComponent
	{
		/// <summary>
		/// The sample is hidden in Load and used only as the template that ReserveChildren copies
		/// into the container.
		/// </summary>
		[Header("Archetype")]
		[SerializeField]
		private ProfileScreen_PersonaAttributeArchetypeItem archetypeItemSample;

		[SerializeField]
		private UITransform archetypeItemsContainer;

		[Header("Bias")]
		[SerializeField]
		private ProfileScreen_PersonaAttributeItem biasItemSample;

		[SerializeField]
		private UITransform biasItemsContainer;

		[Header("Strength")]
		[SerializeField]
		private ProfileScreen_PersonaAttributeItem strengthItemSample;

		[SerializeField]
		private UITransform strengthItemsContainer;

		/// <summary>
		/// Items found under the container after the last growth; null until the first growth,
		/// which the helpers treat as zero items.
		/// </summary>
		private ProfileScreen_PersonaAttributeArchetypeItem[] allArchetypeItems;

		private ProfileScreen_PersonaAttributeItem[] allBiasItems;

		private ProfileScreen_PersonaAttributeItem[] allStrengthItems;

		/// <summary>
		/// Cleared at the start of every Refresh and set while binding a non-neutral archetype; the
		/// PersonaInfo overload also sets it from nonzero quality.
		/// </summary>
		private bool hasAnyAttribute;

		/// <summary>
		/// When null, RefreshQuality does nothing, so the groups can refresh without any label
		/// bound.
		/// </summary>
		private UILabel qualityLevelLabel;

		public bool HasAnyAttribute => hasAnyAttribute;

		public void Bind(UILabel qualityLevelLabel)
		{
			this.qualityLevelLabel = qualityLevelLabel;
		}

		public void Unbind()
		{
			qualityLevelLabel = null;
		}

		public void Refresh(ref PersonaContent personaContent)
		{
			hasAnyAttribute = false;
			IPersonaDatabaseService service = Cyrotor.Framework.Services.GetService<IPersonaDatabaseService>();
			// Stored archetype bytes are cast to PersonaArchetypeValue; bytes other than 1 are
			// counted, and that count becomes the archetype slot count.
			int archetypeCount = personaContent.ArchetypeValues.Length;
			int nonNeutralCount = 0;
			PersonaArchetypeValue[] archetypeValues = new PersonaArchetypeValue[archetypeCount];
			for (int i = 0; i < archetypeCount; i++)
			{
				byte storedValue = personaContent.ArchetypeValues[i];
				archetypeValues[i] = (PersonaArchetypeValue)storedValue;
				if (storedValue != 1)
				{
					nonNeutralCount++;
				}
			}
			int biasCount = personaContent.BiasCount;
			PersonaBiasDefinition[] biasDefinitions = new PersonaBiasDefinition[biasCount];
			for (int j = 0; j < biasCount; j++)
			{
				// The TryGet result is ignored, so a failed lookup leaves in the array whatever
				// TryGet writes to its out parameter.
				service.TryGet(personaContent.Biases[j], out biasDefinitions[j]);
			}
			int strengthCount = personaContent.StrengthCount;
			PersonaStrengthDefinition[] strengthDefinitions = new PersonaStrengthDefinition[strengthCount];
			for (int k = 0; k < strengthCount; k++)
			{
				service.TryGet(personaContent.Strengths[k], out strengthDefinitions[k]);
			}
			// Bias and strength sums must be produced before RefreshQuality, which grades their
			// total.
			RefreshArchetypes(nonNeutralCount, archetypeValues);
			RefreshBiases(biasCount, biasDefinitions, out var biasesValue);
			RefreshStrengths(strengthCount, strengthDefinitions, out var strengthsValue);
			RefreshQuality(biasesValue, strengthsValue);
		}

		/// <summary>
		/// Slot counts here are limits rather than filled counts, so slots beyond the chosen
		/// entries show as empty.
		/// </summary>
		public void Refresh(ref CurrentCustomizableInfo customizableInfo)
		{
			hasAnyAttribute = false;
			RefreshArchetypes(customizableInfo.ArchetypeLimit, customizableInfo.AvailableArchetypes);
			RefreshBiases(customizableInfo.BiasLimit, customizableInfo.AvailableBiases, out var biasesValue);
			RefreshStrengths(customizableInfo.StrengthLimit, customizableInfo.AvailableStrengths, out var strengthsValue);
			RefreshQuality(biasesValue, strengthsValue);
		}

		public void Refresh(ref PersonaInfo personaInfo)
		{
			hasAnyAttribute = false;
			int nonNeutralCount = 0;
			// Counting non-neutral categories makes the archetype slot count equal to the set
			// archetypes, so this view shows no empty archetype slots.
			for (int categoryCount = personaInfo.ArchetypeValuePerCategory.Length, categoryIndex = 0; categoryIndex < categoryCount; categoryIndex++)
			{
				if (personaInfo.ArchetypeValuePerCategory[categoryIndex] != PersonaArchetypeValue.Neutral)
				{
					nonNeutralCount++;
				}
			}
			RefreshArchetypes(nonNeutralCount, personaInfo.ArchetypeValuePerCategory);
			// Only the first UsedBiasesCount slots are shown; array entries at or past that count
			// are never bound.
			RefreshBiases(personaInfo.UsedBiasesCount, personaInfo.Biases, out var biasesValue);
			RefreshStrengths(personaInfo.UsedStrengthCount, personaInfo.Strengths, out var strengthsValue);
			RefreshQuality(biasesValue, strengthsValue);
			// Biases or strengths with any quality also mark the persona as having attributes,
			// not only archetypes.
			if (!hasAnyAttribute && (biasesValue != 0 || strengthsValue != 0))
			{
				hasAnyAttribute = true;
			}
		}

		protected override void Load()
		{
			// Samples are loaded before base.Load and hidden after it, so only the clones are
			// visible.
			archetypeItemSample.LoadIfNecessary();
			biasItemSample.LoadIfNecessary();
			strengthItemSample.LoadIfNecessary();
			base.Load();
			archetypeItemSample.UITransform.VisibleSelf = false;
			biasItemSample.UITransform.VisibleSelf = false;
			strengthItemSample.UITransform.VisibleSelf = false;
		}

		protected override void Unload()
		{
			base.Unload();
		}

		/// <summary>
		/// Grades the total quality: above 70 is Hard, above 35 Medium, else Easy. Example: 40 + 35
		/// = 75 gives Hard, 20 + 16 = 36 gives Medium, exactly 35 stays Easy. A missing mapper
		/// falls back to error text and white.
		/// </summary>
		protected virtual void RefreshQuality(int biasesValue, int strengthsValue)
		{
			if (!(qualityLevelLabel == null))
			{
				int totalQuality = biasesValue + strengthsValue;
				PersonaDifficultyLevel personaDifficultyLevel = PersonaDifficultyLevel.Easy;
				if (totalQuality > 70)
				{
					personaDifficultyLevel = PersonaDifficultyLevel.Hard;
				}
				else if (totalQuality > 35)
				{
					personaDifficultyLevel = PersonaDifficultyLevel.Medium;
				}
				UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(personaDifficultyLevel);
				qualityLevelLabel.Text = enumUIMapper?.Title ?? TextUtils.ErrorText(personaDifficultyLevel.ToString());
				qualityLevelLabel.Color = enumUIMapper?.Color ?? Color.white;
			}
		}

		/// <summary>
		/// Walks items and categories with two cursors: each visible item takes the next
		/// non-neutral category, whose array index is cast to the category enum. Example: values
		/// [Neutral, A, Neutral, B] with 3 slots bind item 0 to category 1, item 1 to category 3,
		/// and item 2 as an empty slot.
		/// </summary>
		private void RefreshArchetypes(int archetypeSlotCount, PersonaArchetypeValue[] archetypeValuePerCategory)
		{
			int itemCount = allArchetypeItems?.Length ?? 0;
			// Grows only when there are fewer items than slots, then re-reads the children so the
			// cached array includes the new clones.
			if (itemCount < archetypeSlotCount)
			{
				archetypeItemsContainer.ReserveChildren(archetypeSlotCount, ((Component)archetypeItemSample).transform, "Item");
				allArchetypeItems = ((Component)archetypeItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeArchetypeItem>();
			}
			int categoryCount = archetypeValuePerCategory.Length;
			int categoryIndex = 0;
			itemCount = (allArchetypeItems?.Length ?? 0);
			for (int i = 0; i < itemCount; i++)
			{
				ProfileScreen_PersonaAttributeArchetypeItem profileScreen_PersonaAttributeArchetypeItem = allArchetypeItems[i];
				if (i >= archetypeSlotCount)
				{
					profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = true;
				while (categoryIndex < categoryCount)
				{
					if (archetypeValuePerCategory[categoryIndex] != PersonaArchetypeValue.Neutral)
					{
						profileScreen_PersonaAttributeArchetypeItem.Bind((PersonaArchetypeCategories)categoryIndex, archetypeValuePerCategory[categoryIndex]);
						hasAnyAttribute = true;
						break;
					}
					categoryIndex++;
				}
				// Stepping past the bound category makes the next item resume after it; once the
				// categories run out, remaining visible items become empty slots.
				if (categoryIndex < categoryCount)
				{
					categoryIndex++;
				}
				else
				{
					profileScreen_PersonaAttributeArchetypeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Archetype);
				}
			}
		}

		/// <summary>
		/// Same two-cursor walk as the per-category overload, but each entry carries its own
		/// Category instead of using its array index.
		/// </summary>
		private void RefreshArchetypes(int archetypeSlotCount, AvailableArchetype[] availableArchetypes)
		{
			int itemCount = allArchetypeItems?.Length ?? 0;
			if (itemCount < archetypeSlotCount)
			{
				archetypeItemsContainer.ReserveChildren(archetypeSlotCount, ((Component)archetypeItemSample).transform, "Item");
				allArchetypeItems = ((Component)archetypeItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeArchetypeItem>();
			}
			int availableCount = availableArchetypes.Length;
			int availableIndex = 0;
			itemCount = (allArchetypeItems?.Length ?? 0);
			for (int i = 0; i < itemCount; i++)
			{
				ProfileScreen_PersonaAttributeArchetypeItem profileScreen_PersonaAttributeArchetypeItem = allArchetypeItems[i];
				if (i >= archetypeSlotCount)
				{
					profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = true;
				while (availableIndex < availableCount)
				{
					ref AvailableArchetype availableArchetype = ref availableArchetypes[availableIndex];
					if (availableArchetype.CurrentValue != PersonaArchetypeValue.Neutral)
					{
						profileScreen_PersonaAttributeArchetypeItem.Bind(availableArchetype.Category, availableArchetype.CurrentValue);
						hasAnyAttribute = true;
						break;
					}
					availableIndex++;
				}
				if (availableIndex < availableCount)
				{
					availableIndex++;
				}
				else
				{
					profileScreen_PersonaAttributeArchetypeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Archetype);
				}
			}
		}

		/// <summary>
		/// Binds definitions by position with no skipping; slots past the array become empty, and
		/// only bound definitions add their BiasQuality to the sum.
		/// </summary>
		private void RefreshBiases(int biasSlotCount, PersonaBiasDefinition[] biasesDefinitions, out int biasesValue)
		{
			biasesValue = 0;
			int itemCount = allBiasItems?.Length ?? 0;
			// Growth works as in RefreshArchetypes: clone up to the slot count, then re-read the
			// children.
			if (itemCount < biasSlotCount)
			{
				biasItemsContainer.ReserveChildren(biasSlotCount, ((Component)biasItemSample).transform, "Item");
				allBiasItems = ((Component)biasItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int definitionCount = biasesDefinitions.Length;
			itemCount = (allBiasItems?.Length ?? 0);
			for (int i = 0; i < itemCount; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allBiasItems[i];
				if (i >= biasSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
				}
				else
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
					if (i < definitionCount)
					{
						profileScreen_PersonaAttributeItem.Bind(biasesDefinitions[i]);
						biasesValue += biasesDefinitions[i].BiasQuality;
					}
					else
					{
						profileScreen_PersonaAttributeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Bias);
					}
				}
			}
		}

		/// <summary>
		/// Skips entries whose IndexInPersona is negative and binds the rest in order, summing only
		/// their BiasQuality; unlike archetypes, this does not set hasAnyAttribute.
		/// </summary>
		private void RefreshBiases(int biasSlotCount, AvailableBias[] availableBiases, out int biasesValue)
		{
			biasesValue = 0;
			int itemCount = allBiasItems?.Length ?? 0;
			if (itemCount < biasSlotCount)
			{
				biasItemsContainer.ReserveChildren(biasSlotCount, ((Component)biasItemSample).transform, "Item");
				allBiasItems = ((Component)biasItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int availableCount = availableBiases.Length;
			int availableIndex = 0;
			itemCount = (allBiasItems?.Length ?? 0);
			for (int i = 0; i < itemCount; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allBiasItems[i];
				if (i >= biasSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
				while (availableIndex < availableCount)
				{
					ref AvailableBias availableBias = ref availableBiases[availableIndex];
					if (availableBias.IndexInPersona >= 0)
					{
						profileScreen_PersonaAttributeItem.Bind(availableBias);
						biasesValue += availableBias.BiasQuality;
						break;
					}
					availableIndex++;
				}
				// Advancing past the bound entry keeps the next slot from binding the same bias
				// again.
				if (availableIndex < availableCount)
				{
					availableIndex++;
				}
				else
				{
					profileScreen_PersonaAttributeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Bias);
				}
			}
		}

		/// <summary>
		/// Strength counterpart of the positional bias overload; sums StrengthQuality of bound
		/// definitions.
		/// </summary>
		private void RefreshStrengths(int strengthSlotCount, PersonaStrengthDefinition[] strengthsDefinitions, out int strengthsValue)
		{
			strengthsValue = 0;
			int itemCount = allStrengthItems?.Length ?? 0;
			if (itemCount < strengthSlotCount)
			{
				strengthItemsContainer.ReserveChildren(strengthSlotCount, ((Component)strengthItemSample).transform, "Item");
				allStrengthItems = ((Component)strengthItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int definitionCount = strengthsDefinitions.Length;
			itemCount = (allStrengthItems?.Length ?? 0);
			for (int i = 0; i < itemCount; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allStrengthItems[i];
				if (i >= strengthSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
				}
				else
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
					if (i < definitionCount)
					{
						profileScreen_PersonaAttributeItem.Bind(strengthsDefinitions[i]);
						strengthsValue += strengthsDefinitions[i].StrengthQuality;
					}
					else
					{
						profileScreen_PersonaAttributeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Strength);
					}
				}
			}
		}

		/// <summary>
		/// Strength counterpart of the AvailableBias overload: entries with negative IndexInPersona
		/// are skipped and not summed.
		/// </summary>
		private void RefreshStrengths(int strengthSlotCount, AvailableStrength[] availableStrengths, out int strengthsValue)
		{
			strengthsValue = 0;
			int itemCount = allStrengthItems?.Length ?? 0;
			if (itemCount < strengthSlotCount)
			{
				strengthItemsContainer.ReserveChildren(strengthSlotCount, ((Component)strengthItemSample).transform, "Item");
				allStrengthItems = ((Component)strengthItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int availableCount = availableStrengths.Length;
			int availableIndex = 0;
			itemCount = (allStrengthItems?.Length ?? 0);
			for (int i = 0; i < itemCount; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allStrengthItems[i];
				if (i >= strengthSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
				while (availableIndex < availableCount)
				{
					ref AvailableStrength availableStrength = ref availableStrengths[availableIndex];
					if (availableStrength.IndexInPersona >= 0)
					{
						profileScreen_PersonaAttributeItem.Bind(availableStrength);
						strengthsValue += availableStrength.StrengthQuality;
						break;
					}
					availableIndex++;
				}
				if (availableIndex < availableCount)
				{
					availableIndex++;
				}
				else
				{
					profileScreen_PersonaAttributeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Strength);
				}
			}
		}
	}
}
