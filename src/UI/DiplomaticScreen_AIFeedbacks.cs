/*
 * Shows an AI's archetypes, biases and strengths on the diplomatic screen as three groups, each
 * made of a title label and a table whose children are cloned from a sample item. Refresh expands
 * the two flag values into lists of single enum values, filters nulls out of the strength
 * definitions, and then sizes and binds each table through delegates created once in the static
 * constructor. RefreshGroup then hides any group that ended up empty and puts the item count into
 * the title of the others. Clear hides every child through UnbindItem.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticScreen_AIFeedbacks : UIComponent
	{
		#region Refresh

		/// <summary>
		/// Pre-creates three children per table from each sample.
		/// </summary>
		public void ReserveItems()
		{
			this.archetypeTable?.ReserveChildren(3, this.archetypeItemSample.transform);
			this.biasTable?.ReserveChildren(3, this.biasItemSample.transform);
			this.strengthTable?.ReserveChildren(3, this.strengthItemSample.transform);
		}

		public void Refresh(Archetype archetypes, Bias biases, PersonaStrengthDefinition[] personaStrengthDefinitions)
		{
			// A group whose title or table is not assigned is skipped, so its list and children
			// stay as they were.
			if (this.archetypeTitle != null && this.archetypeTable != null)
			{
				int archetypeCount = this.RefreshArchetypes(archetypes);
				DiplomaticScreen_AIFeedbacks.RefreshGroup(this.archetypeTitle, this.archetypeTable, archetypeCount, "%DiplomaticScreenArchetypesTitle");
			}
			if (this.biasTitle != null && this.biasTable != null)
			{
				int biasCount = this.RefreshBiases(biases);
				DiplomaticScreen_AIFeedbacks.RefreshGroup(this.biasTitle, this.biasTable, biasCount, "%DiplomaticScreenBiasesTitle");
			}
			if (this.strengthTitle != null && this.strengthTable != null)
			{
				int strengthCount = this.RefreshStrengths(personaStrengthDefinitions);
				DiplomaticScreen_AIFeedbacks.RefreshGroup(this.strengthTitle, this.strengthTable, strengthCount, "%DiplomaticScreenStrengthsTitle");
			}
		}

		public void Clear()
		{
			this.archetypeTable?.HideChildren(DiplomaticScreen_AIFeedbacks.UnbindItemDelegate);
			this.biasTable?.HideChildren(DiplomaticScreen_AIFeedbacks.UnbindItemDelegate);
			this.strengthTable?.HideChildren(DiplomaticScreen_AIFeedbacks.UnbindItemDelegate);
		}

		#endregion

		#region Internals

		/// <summary>
		/// Builds the bind delegates once so that every refresh passes the same instances instead
		/// of allocating new ones. It also caches the enum values so the refresh loops do not call
		/// Enum.GetValues each time.
		/// </summary>
		static DiplomaticScreen_AIFeedbacks()
		{
			DiplomaticScreen_AIFeedbacks.BindArchetypeItemDelegate = new UITransform.RefreshChildDelegate<DiplomaticScreen_AIItem, Archetype>(DiplomaticScreen_AIFeedbacks.BindArchetype);
			DiplomaticScreen_AIFeedbacks.BindBiasItemDelegate = new UITransform.RefreshChildDelegate<DiplomaticScreen_AIItem, Bias>(DiplomaticScreen_AIFeedbacks.BindBias);
			DiplomaticScreen_AIFeedbacks.BindStrengthItemDelegate = new UITransform.RefreshChildDelegate<DiplomaticScreen_AIItem, PersonaStrengthDefinition>(DiplomaticScreen_AIFeedbacks.BindPersona);
			DiplomaticScreen_AIFeedbacks.UnbindItemDelegate = new UITransform.UpdateChildDelegate<DiplomaticScreen_AIItem>(DiplomaticScreen_AIFeedbacks.UnbindItem);
			DiplomaticScreen_AIFeedbacks.ComputeValues<Archetype>(out DiplomaticScreen_AIFeedbacks.AllArchetypes, out DiplomaticScreen_AIFeedbacks.AllArchetypesLength, Archetype.None);
			DiplomaticScreen_AIFeedbacks.ComputeValues<Bias>(out DiplomaticScreen_AIFeedbacks.AllBiases, out DiplomaticScreen_AIFeedbacks.AllBiasesLength, Bias.None);
		}

		/// <summary>
		/// Returns every declared value of the enum except the given none value. For example, an
		/// enum declaring None, A and B yields [A, B] with count 2.
		/// </summary>
		private static void ComputeValues <TEnum>(out TEnum[] result, out int count, TEnum none) where TEnum : Enum
		{
			var values = new List<TEnum>();
			values.AddRange((TEnum[])Enum.GetValues(typeof(TEnum)));
			// Remove drops only the first element equal to none.
			values.Remove(none);
			result = values.ToArray();
			count  = values.Count;
		}

		private int RefreshArchetypes(Archetype archetypes)
		{
			// The member list is reused across refreshes, so it is emptied before being refilled.
			this.archetypes.Clear();
			for (int i = 0; i < DiplomaticScreen_AIFeedbacks.AllArchetypesLength; i++)
			{
				var archetype = DiplomaticScreen_AIFeedbacks.AllArchetypes[i];
				// A value is kept when any of its bits are set in the argument. With archetypes =
				// A | C, the list becomes [A, C], in the order Enum.GetValues returns them.
				if ((archetypes & archetype) != 0)
				{
					this.archetypes.Add(archetype);
				}
			}
			int count = this.archetypes.Count;
			// The table is sized to the filtered count before RefreshChildren binds one list entry
			// per child.
			this.archetypeTable.ReserveChildren(count, this.archetypeItemSample.transform);
			this.archetypeTable.RefreshChildren(this.archetypes, DiplomaticScreen_AIFeedbacks.BindArchetypeItemDelegate);
			return count;
		}

		private int RefreshBiases(Bias biases)
		{
			this.biases.Clear();
			for (int i = 0; i < DiplomaticScreen_AIFeedbacks.AllBiasesLength; i++)
			{
				var bias = DiplomaticScreen_AIFeedbacks.AllBiases[i];
				if ((biases & bias) != 0)
				{
					this.biases.Add(bias);
				}
			}
			int count = this.biases.Count;
			this.biasTable.ReserveChildren(count, this.biasItemSample.transform);
			this.biasTable.RefreshChildren(this.biases, DiplomaticScreen_AIFeedbacks.BindBiasItemDelegate);
			return count;
		}

		/// <summary>
		/// The array must not be null, because List.AddRange throws on a null collection.
		/// </summary>
		private int RefreshStrengths(PersonaStrengthDefinition[] strengthDefinitions)
		{
			this.strengths.Clear();
			this.strengths.AddRange(strengthDefinitions);
			// Removing null entries means BindPersona always receives a definition it can
			// dereference.
			this.strengths.RemoveAll(item => item == null);
			int count = this.strengths.Count;
			this.strengthTable.ReserveChildren(count, this.strengthItemSample.transform);
			this.strengthTable.RefreshChildren(this.strengths, DiplomaticScreen_AIFeedbacks.BindStrengthItemDelegate);
			return count;
		}
		#endregion

		private static void BindArchetype(DiplomaticScreen_AIItem item, Archetype archetype, int index)
		{
			item.Refresh(Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(archetype), archetype.ToString());
		}

		private static void BindBias(DiplomaticScreen_AIItem item, Bias bias, int index)
		{
			item.Refresh(Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(bias), bias.ToString());
		}

		/// <summary>
		/// Unlike the enum binders, this one passes the definition's effects, which the item copies
		/// into its tooltip.
		/// </summary>
		private static void BindPersona(DiplomaticScreen_AIItem item, PersonaStrengthDefinition strength, int index)
		{
			item.Refresh(Utils.DataUtils.GetUIMapper(strength.Name), strength.Name.ToString(), strength.SimulationEventEffects);
		}

		private static void UnbindItem(DiplomaticScreen_AIItem item)
		{
			item.Clear();
		}

		private static void RefreshGroup(UILabel title, UITransform table, int count, string localizationKey)
		{
			// A count of 0 hides both the title and the table, and the title text is left
			// untouched.
			bool visibility = count > 0;
			title.UITransform.VisibleSelf = visibility;
			table.VisibleSelf             = visibility;
			if (visibility)
			{
				// The one-element parameter array comes from a shared table, so it is overwritten
				// on every call.
				var parameters = Utils.TextUtils.LocalizationParametersByLength[1];
				// Count 2 gives FloatValue 2 and StringValue "2" for the localized title.
				parameters[0] = new Framework.Localization.LocalizedStringParameter
				{
					FloatValue  = count,
					StringValue = count.ToString()
				};
				title.Text = Utils.TextUtils.Localize(localizationKey, parameters);
			}
		}
	#region Inspector
	
	#pragma warning disable 0649
	
	[SerializeField]
	private UILabel archetypeTitle;
	
	[SerializeField]
	private UITransform archetypeTable;
	
	[SerializeField]
	private DiplomaticScreen_AIItem archetypeItemSample;
	
	[SerializeField]
	private UILabel biasTitle;
	
	[SerializeField]
	private UITransform biasTable;
	
	[SerializeField]
	private DiplomaticScreen_AIItem biasItemSample;
	
	[SerializeField]
	private UILabel strengthTitle;
	
	[SerializeField]
	private UITransform strengthTable;
	
	[SerializeField]
	private DiplomaticScreen_AIItem strengthItemSample;
	
	#pragma warning restore 0649
	
	#endregion 
		#region Internal types and data

		/// <summary>
		/// Reused buffers holding the entries currently bound to each table.
		/// </summary>
		private readonly List<Archetype> archetypes = new List<Archetype>();
		private readonly List<Bias> biases = new List<Bias>();
		private readonly List<PersonaStrengthDefinition> strengths = new List<PersonaStrengthDefinition>();

		private static readonly UITransform.RefreshChildDelegate<DiplomaticScreen_AIItem, Archetype> BindArchetypeItemDelegate;
		private static readonly UITransform.RefreshChildDelegate<DiplomaticScreen_AIItem, Bias> BindBiasItemDelegate;
		private static readonly UITransform.RefreshChildDelegate<DiplomaticScreen_AIItem, PersonaStrengthDefinition> BindStrengthItemDelegate;
		private static readonly UITransform.UpdateChildDelegate<DiplomaticScreen_AIItem> UnbindItemDelegate;

		/// <summary>
		/// Enum values minus None, filled by the static constructor. The separate lengths spare the
		/// loops from reading the array length.
		/// </summary>
		private static readonly Archetype[] AllArchetypes;
		private static readonly int AllArchetypesLength;
		private static readonly Bias[] AllBiases;
		private static readonly int AllBiasesLength;

		#endregion Internal types and data
	}
}
