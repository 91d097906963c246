using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	/// <summary>
	/// Lays out archetype, bias and strength slots from one of three persona sources and rates the
	/// persona's difficulty from the summed bias and strength quality.
	/// </summary>
	public abstract class AbstractPersonaAttributesGroup : UIComponent
	{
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

		private ProfileScreen_PersonaAttributeArchetypeItem[] allArchetypeItems;

		private ProfileScreen_PersonaAttributeItem[] allBiasItems;

		private ProfileScreen_PersonaAttributeItem[] allStrengthItems;

		private bool hasAnyAttribute;

		private UILabel qualityLevelLabel;

		public bool HasAnyAttribute => hasAnyAttribute;

		/// <summary>
		/// Difficulty is written only while a label is bound; without one, RefreshQuality does
		/// nothing.
		/// </summary>
		public void Bind(UILabel qualityLevelLabel)
		{
			this.qualityLevelLabel = qualityLevelLabel;
		}

		public void Unbind()
		{
			qualityLevelLabel = null;
		}

		/// <summary>
		/// Missing bias or strength definitions stay at their default, because TryGet results are
		/// not checked before binding.
		/// </summary>
		public void Refresh(ref PersonaContent personaContent)
		{
			hasAnyAttribute = false;
			IPersonaDatabaseService service = Cyrotor.Framework.Services.GetService<IPersonaDatabaseService>();
			int num = personaContent.ArchetypeValues.Length;
			int num2 = 0;
			PersonaArchetypeValue[] array = new PersonaArchetypeValue[num];
			for (int i = 0; i < num; i++)
			{
				byte b = personaContent.ArchetypeValues[i];
				array[i] = (PersonaArchetypeValue)b;
				// A stored byte of 1 is counted as a non-neutral archetype when sizing the slots;
				// the layout methods skip Neutral values.
				if (b != 1)
				{
					num2++;
				}
			}
			int biasCount = personaContent.BiasCount;
			PersonaBiasDefinition[] array2 = new PersonaBiasDefinition[biasCount];
			for (int j = 0; j < biasCount; j++)
			{
				service.TryGet(personaContent.Biases[j], out array2[j]);
			}
			int strengthCount = personaContent.StrengthCount;
			PersonaStrengthDefinition[] array3 = new PersonaStrengthDefinition[strengthCount];
			for (int k = 0; k < strengthCount; k++)
			{
				service.TryGet(personaContent.Strengths[k], out array3[k]);
			}
			RefreshArchetypes(num2, array);
			RefreshBiases(biasCount, array2, out var biasesValue);
			RefreshStrengths(strengthCount, array3, out var strengthsValue);
			RefreshQuality(biasesValue, strengthsValue);
		}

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
			int num = 0;
			// The slot count equals the number of non-neutral categories, so no archetype slot is
			// shown empty.
			for (int num2 = personaInfo.ArchetypeValuePerCategory.Length, num3 = 0; num3 < num2; num3++)
			{
				if (personaInfo.ArchetypeValuePerCategory[num3] != PersonaArchetypeValue.Neutral)
				{
					num++;
				}
			}
			RefreshArchetypes(num, personaInfo.ArchetypeValuePerCategory);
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
			// Samples load first so their clones are built from loaded templates; they are hidden
			// afterwards because they serve only as templates.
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
		/// Thresholds on the combined quality: 35 or less is Easy, 36 to 70 is Medium, above 70 is
		/// Hard. For example, 20 + 30 = 50 gives Medium.
		/// </summary>
		protected virtual void RefreshQuality(int biasesValue, int strengthsValue)
		{
			if (!(qualityLevelLabel == null))
			{
				int num = biasesValue + strengthsValue;
				PersonaDifficultyLevel personaDifficultyLevel = PersonaDifficultyLevel.Easy;
				if (num > 70)
				{
					personaDifficultyLevel = PersonaDifficultyLevel.Hard;
				}
				else if (num > 35)
				{
					personaDifficultyLevel = PersonaDifficultyLevel.Medium;
				}
				UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(personaDifficultyLevel);
				// A missing UI mapper falls back to error text and white rather than leaving the
				// label stale.
				qualityLevelLabel.Text = enumUIMapper?.Title ?? TextUtils.ErrorText(personaDifficultyLevel.ToString());
				qualityLevelLabel.Color = enumUIMapper?.Color ?? Color.white;
			}
		}

		private void RefreshArchetypes(int archetypeSlotCount, PersonaArchetypeValue[] archetypeValuePerCategory)
		{
			int num = allArchetypeItems?.Length ?? 0;
			// Item views only grow. Surplus items are hidden, not destroyed, and are reused on
			// later refreshes.
			if (num < archetypeSlotCount)
			{
				archetypeItemsContainer.ReserveChildren(archetypeSlotCount, ((Component)archetypeItemSample).transform, "Item");
				// The cache is rebuilt from the container's children, so the sample must not be a
				// child of it or it would be counted as an item.
				allArchetypeItems = ((Component)archetypeItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeArchetypeItem>();
			}
			int num2 = archetypeValuePerCategory.Length;
			int num3 = 0;
			num = (allArchetypeItems?.Length ?? 0);
			for (int i = 0; i < num; i++)
			{
				ProfileScreen_PersonaAttributeArchetypeItem profileScreen_PersonaAttributeArchetypeItem = allArchetypeItems[i];
				if (i >= archetypeSlotCount)
				{
					profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = true;
				// Walks categories with a cursor that persists across slots, so each visible slot
				// takes the next non-neutral category in category order.
				while (num3 < num2)
				{
					if (archetypeValuePerCategory[num3] != PersonaArchetypeValue.Neutral)
					{
						// The category index doubles as the enum value, so the array order must
						// follow PersonaArchetypeCategories.
						profileScreen_PersonaAttributeArchetypeItem.Bind((PersonaArchetypeCategories)num3, archetypeValuePerCategory[num3]);
						hasAnyAttribute = true;
						break;
					}
					num3++;
				}
				// After a bind, the cursor steps past the bound category. When categories run out,
				// the remaining slots show as empty.
				if (num3 < num2)
				{
					num3++;
				}
				else
				{
					profileScreen_PersonaAttributeArchetypeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Archetype);
				}
			}
		}

		private void RefreshArchetypes(int archetypeSlotCount, AvailableArchetype[] availableArchetypes)
		{
			int num = allArchetypeItems?.Length ?? 0;
			if (num < archetypeSlotCount)
			{
				archetypeItemsContainer.ReserveChildren(archetypeSlotCount, ((Component)archetypeItemSample).transform, "Item");
				allArchetypeItems = ((Component)archetypeItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeArchetypeItem>();
			}
			int num2 = availableArchetypes.Length;
			int num3 = 0;
			num = (allArchetypeItems?.Length ?? 0);
			for (int i = 0; i < num; i++)
			{
				ProfileScreen_PersonaAttributeArchetypeItem profileScreen_PersonaAttributeArchetypeItem = allArchetypeItems[i];
				if (i >= archetypeSlotCount)
				{
					profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeArchetypeItem.UITransform.VisibleSelf = true;
				while (num3 < num2)
				{
					ref AvailableArchetype reference = ref availableArchetypes[num3];
					if (reference.CurrentValue != PersonaArchetypeValue.Neutral)
					{
						profileScreen_PersonaAttributeArchetypeItem.Bind(reference.Category, reference.CurrentValue);
						hasAnyAttribute = true;
						break;
					}
					num3++;
				}
				if (num3 < num2)
				{
					num3++;
				}
				else
				{
					profileScreen_PersonaAttributeArchetypeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Archetype);
				}
			}
		}

		private void RefreshBiases(int biasSlotCount, PersonaBiasDefinition[] biasesDefinitions, out int biasesValue)
		{
			biasesValue = 0;
			int num = allBiasItems?.Length ?? 0;
			if (num < biasSlotCount)
			{
				biasItemsContainer.ReserveChildren(biasSlotCount, ((Component)biasItemSample).transform, "Item");
				allBiasItems = ((Component)biasItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int num2 = biasesDefinitions.Length;
			num = (allBiasItems?.Length ?? 0);
			for (int i = 0; i < num; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allBiasItems[i];
				if (i >= biasSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
				}
				else
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
					// Definitions fill slots in array order; slots beyond the definition count
					// show as empty.
					if (i < num2)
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

		private void RefreshBiases(int biasSlotCount, AvailableBias[] availableBiases, out int biasesValue)
		{
			biasesValue = 0;
			int num = allBiasItems?.Length ?? 0;
			if (num < biasSlotCount)
			{
				biasItemsContainer.ReserveChildren(biasSlotCount, ((Component)biasItemSample).transform, "Item");
				allBiasItems = ((Component)biasItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int num2 = availableBiases.Length;
			int num3 = 0;
			num = (allBiasItems?.Length ?? 0);
			for (int i = 0; i < num; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allBiasItems[i];
				if (i >= biasSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
				while (num3 < num2)
				{
					ref AvailableBias reference = ref availableBiases[num3];
					// A negative IndexInPersona marks an available bias that is not chosen; such
					// entries are skipped.
					if (reference.IndexInPersona >= 0)
					{
						profileScreen_PersonaAttributeItem.Bind(reference);
						biasesValue += reference.BiasQuality;
						break;
					}
					num3++;
				}
				if (num3 < num2)
				{
					num3++;
				}
				else
				{
					profileScreen_PersonaAttributeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Bias);
				}
			}
		}

		private void RefreshStrengths(int strengthSlotCount, PersonaStrengthDefinition[] strengthsDefinitions, out int strengthsValue)
		{
			strengthsValue = 0;
			int num = allStrengthItems?.Length ?? 0;
			if (num < strengthSlotCount)
			{
				strengthItemsContainer.ReserveChildren(strengthSlotCount, ((Component)strengthItemSample).transform, "Item");
				allStrengthItems = ((Component)strengthItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int num2 = strengthsDefinitions.Length;
			num = (allStrengthItems?.Length ?? 0);
			for (int i = 0; i < num; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allStrengthItems[i];
				if (i >= strengthSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
				}
				else
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
					if (i < num2)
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

		private void RefreshStrengths(int strengthSlotCount, AvailableStrength[] availableStrengths, out int strengthsValue)
		{
			strengthsValue = 0;
			int num = allStrengthItems?.Length ?? 0;
			if (num < strengthSlotCount)
			{
				strengthItemsContainer.ReserveChildren(strengthSlotCount, ((Component)strengthItemSample).transform, "Item");
				allStrengthItems = ((Component)strengthItemsContainer).GetComponentsInChildren<ProfileScreen_PersonaAttributeItem>();
			}
			int num2 = availableStrengths.Length;
			int num3 = 0;
			num = (allStrengthItems?.Length ?? 0);
			for (int i = 0; i < num; i++)
			{
				ProfileScreen_PersonaAttributeItem profileScreen_PersonaAttributeItem = allStrengthItems[i];
				if (i >= strengthSlotCount)
				{
					profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = false;
					continue;
				}
				profileScreen_PersonaAttributeItem.UITransform.VisibleSelf = true;
				while (num3 < num2)
				{
					ref AvailableStrength reference = ref availableStrengths[num3];
					// Only strengths with a non-negative IndexInPersona are bound and counted
					// toward the quality total.
					if (reference.IndexInPersona >= 0)
					{
						profileScreen_PersonaAttributeItem.Bind(reference);
						strengthsValue += reference.StrengthQuality;
						break;
					}
					num3++;
				}
				if (num3 < num2)
				{
					num3++;
				}
				else
				{
					profileScreen_PersonaAttributeItem.BindEmptySlot(OutgameUtils.PersonaAttributeType.Strength);
				}
			}
		}
	}
}
