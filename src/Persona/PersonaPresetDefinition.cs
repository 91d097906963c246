/*
 * Describes a persona preset as a byte-keyed table element: option flags, a DLC prerequisite,
 * references to bias, strength and avatar definitions, and one archetype value per category.
 * Initialize prepares the references, and PersonaHelper.FillPersonaSummary later reads them into a
 * summary.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.Runtime;
using Cyrotor.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.Persona
{
	public class PersonaPresetDefinition : DatatableElementWithByteKey
	{
		/// <summary>
		/// Bit values meant to be combined, such as VisibleOffline | NeedRemoteConnection = 6.
		/// </summary>
		[Flags]
		public enum PersonaFlags
		{
			None = 0x0,
			NeedRemoteUnlock = 0x1,
			VisibleOffline = 0x2,
			NeedRemoteConnection = 0x4
		}

		[Serializable]
		public struct ArchetypeValuePerCategory
		{
			[SerializeField]
			[HideInInspector]
			public PersonaArchetypeCategories Category;

			[SerializeField]
			public PersonaArchetypeValue Value;

			[NonSerialized]
			private string[] personaArchetypeLabelByValue;

			public static ArchetypeValuePerCategory[] GetArchetypeValuePerCategories()
			{
				// Builds ten entries, entry i having category i and a neutral value, which is the
				// default a new definition starts with.
				ArchetypeValuePerCategory[] values = new ArchetypeValuePerCategory[10];
				for (int i = 0; i < values.Length; i++)
				{
					values[i].Category = (PersonaArchetypeCategories)i;
					values[i].Value = PersonaArchetypeValue.Neutral;
					values[i].Initialize();
				}
				return values;
			}

			private void Initialize()
			{
				// Caches one label per value 0 to 2, each the name of the archetype bit
				// GetAIArchetype returns for this category; the array is not serialized and is
				// filled only here.
				personaArchetypeLabelByValue = new string[3];
				for (int i = 0; i < 3; i++)
				{
					personaArchetypeLabelByValue[i] = PersonaHelper.GetAIArchetype(Category, (PersonaArchetypeValue)i).ToString();
				}
			}
		}

		public DownloadableContentPrerequisite DlcPrerequisite;

		[SerializeField]
		[DatatableElementReference(typeof(PersonaBiasDefinition))]
		public DatatableElementReference[] PersonaBiases;

		[SerializeField]
		[DatatableElementReference(typeof(PersonaStrengthDefinition))]
		public DatatableElementReference[] PersonaStrengths;

		[SerializeField]
		[DatatableElementReference(typeof(AvatarPreset))]
		public DatatableElementReference AvatarPreset;

		public PersonaFlags Flags;

		[SerializeField]
		public ArchetypeValuePerCategory[] ArchetypeValuePerCategories = ArchetypeValuePerCategory.GetArchetypeValuePerCategories();

		public override void Initialize()
		{
			base.Initialize();
			// The bias and strength arrays may be null and are then skipped, while AvatarPreset is
			// initialized without a check.
			if (PersonaStrengths != null)
			{
				for (int i = 0; i < PersonaStrengths.Length; i++)
				{
					PersonaStrengths[i].InitializeStaticStrings();
				}
			}
			if (PersonaBiases != null)
			{
				for (int j = 0; j < PersonaBiases.Length; j++)
				{
					PersonaBiases[j].InitializeStaticStrings();
				}
			}
			AvatarPreset.InitializeStaticStrings();
		}
	}
}
